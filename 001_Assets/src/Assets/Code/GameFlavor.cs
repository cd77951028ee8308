namespace Assets.Code {
  /// <summary>The flavours the project builds. CRASH is the pony flavour: the start runs MainControllerPony for it.</summary>
  public enum GameFlavor { FKRS, CRASH, ADVANCED }
}
