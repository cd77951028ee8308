/*
 * Fixed project-relative asset paths, wrapped as PathStr, for the current game data, loading
 * screen, game icon and loader style assets.
 */
using com.beltelor.TLPLib.Filesystem;

namespace Assets.Code.BuildTools {
  public static class GameBuildPaths {
    public static readonly PathStr CURRENT_GAME_ASSET_PATH = new PathStr("Assets/Prefabs/Game Data/current game.asset");
    public static readonly PathStr LOADING_SCREEN_PATH = new PathStr("Assets/Textures/Loading/loading.png");
    public static readonly PathStr GAME_ICON_PATH = new PathStr("Assets/Textures/UI/Game Icon/icon.png");
    public static readonly PathStr LOADER_STYLE_PATH = new PathStr("Assets/Prefabs/Game Data/Loader Style/LoaderStyle.asset");
  }
}
