// Replacement of the framework's game loader, its config stage: the configs the game starts with. There is no
// config server, so the remote config text is None and the defaults the game ships are used. Given text (a JSON
// document with a "common" and a "game" part) is parsed; a part that can't be read falls back to its default and
// the error is logged.
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGameLoader {
    public class ImmediateConfigs<Common, Game> {
      public readonly Common gameCommon;
      public readonly Game game;

      public ImmediateConfigs(Common gameCommon, Game game) {
        this.gameCommon = gameCommon;
        this.game = game;
      }
    }

    public class ParseConfigsStageResult<Common, Game> {
      public readonly ImmediateConfigs<Common, Game> immediateConfigs;
      public ParseConfigsStageResult(ImmediateConfigs<Common, Game> immediateConfigs) { this.immediateConfigs = immediateConfigs; }
    }

    public static ParseConfigsStageResult<Common, Game> parseConfigs<Common, Game>(
      Option<string> remoteConfig,
      Config.Parser<object, Common> commonParser, Common commonDefault,
      Config.Parser<object, Game> gameParser, Game gameDefault
    ) {
      var root = remoteConfig.map(Config.parseJson);
      A part<A>(string key, Config.Parser<object, A> parser, A defaultValue) {
        if (root.isNone) return defaultValue;
        var parsed = root.get.flatMapRight(cfg => Config.opt(parser)(key, cfg.get(key, Config.idParser<object>())));
        if (parsed.isLeft) {
          Log.d.error($"Config '{key}' can't be read, using the defaults the game ships: {parsed.__unsafeGetLeft.s}");
          return defaultValue;
        }
        return parsed.__unsafeGetRight.getOrElse(defaultValue);
      }
      return new ParseConfigsStageResult<Common, Game>(new ImmediateConfigs<Common, Game>(
        part("common", commonParser, commonDefault), part("game", gameParser, gameDefault)
      ));
    }
  }
}
