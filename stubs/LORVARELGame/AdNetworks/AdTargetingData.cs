// Replacement of the framework's AdTargetingData: what ad networks may know of the player; so far the player's
// data-collection consent, and the player's gender and age where the game knows them.
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AdTargetingData {
    public readonly Option<Gender> gender;
    public readonly Option<Age> age;
    public readonly DataCollection dataCollection;

    public AdTargetingData(DataCollection dataCollection) : this(Option<Gender>.None, Option<Age>.None, dataCollection) { }

    public AdTargetingData(Option<Gender> gender, Option<Age> age, DataCollection dataCollection) {
      this.gender = gender;
      this.age = age;
      this.dataCollection = dataCollection;
    }

    public override string ToString() => $"{nameof(AdTargetingData)}({gender}, {age}, {dataCollection})";
  }
}
