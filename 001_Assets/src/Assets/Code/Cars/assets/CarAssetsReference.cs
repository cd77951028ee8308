/*
 * Typed resource reference that resolves to a CarAssetsSO asset.
 */
using com.beltelor.TLPLib.ResourceReference;

namespace Assets.Code.Cars.assets {
    public class CarAssetsReference : ResourceReference<CarAssetsSO> { }
}
