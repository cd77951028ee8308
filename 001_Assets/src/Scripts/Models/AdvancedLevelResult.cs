/*
 * Holds the outcome of one finished level: the state of three regular stars and a special star,
 * and whether a new record was set.
 */
namespace Assets.Code.Models {
  public class AdvancedLevelResult {
    public readonly StarState star1;
    public readonly StarState star2;
    public readonly StarState star3;

    public readonly StarState specialStar;

    public readonly bool newRecord;

    public AdvancedLevelResult(StarState star1, StarState star2, StarState star3, StarState specialStar, bool newRecord)
    {
      this.star1 = star1;
      this.star2 = star2;
      this.star3 = star3;
      this.specialStar = specialStar;
      this.newRecord = newRecord;
    }

    public static StarState calcStarState(bool completedBefore, bool completedNow)
    {
      // Completing now takes priority over having completed before, so (true, true) gives GOT_NOW.
      if (completedNow) return StarState.GOT_NOW;
      else if (completedBefore) return StarState.GOT_BEFORE;
      return StarState.NEVER_GOT;
    }

    public enum StarState
    {
      GOT_NOW,
      GOT_BEFORE,
      NEVER_GOT,
    }
  }
}
