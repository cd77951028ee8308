// Stand-in for spine-unity's SkeletonDataAsset: the asset holding a skeleton's data and its atlases.
// The data is built in code and given with Initialize (there is no exported file to read).
using UnityEngine;

namespace Spine.Unity {
  public class SkeletonDataAsset : ScriptableObject {
    public AtlasAsset[] atlasAssets = new AtlasAsset[0];

    SkeletonData skeletonData;
    AnimationStateData stateData;

    public void Initialize(SkeletonData data) {
      skeletonData = data;
      stateData = new AnimationStateData(data);
    }

    /// <summary>
    /// Null until Initialize; spine-unity reads the skeleton file on the first call.
    /// </summary>
    public SkeletonData GetSkeletonData(bool quiet) {
      if (skeletonData == null && !quiet) Debug.LogError("Skeleton data is missing on " + name);
      return skeletonData;
    }

    public AnimationStateData GetAnimationStateData() => GetSkeletonData(false) == null ? null : stateData;
  }
}
