namespace Assets.Code.Cars {
  /// <summary>What the skater on a skateboard is doing, as <see cref="SkateboardAnimations"/> animates it.</summary>
  public enum SkateboardAnimState : byte {
    Idle, Kicking, Riding, Railing, Jumping, Falling, Trick, AfterHitSway, KnockedDown, StandingUp
  }
}
