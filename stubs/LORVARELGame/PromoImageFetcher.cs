// Replacement of the framework's PromoImageFetcher: downloads a cross-promoted game's icon. There is no network here:
// the request is sent (the engine stand-in records it) and never answered, so the icon never comes.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public static class PromoImageFetcher {
    public static CancellableFuture<Either<ErrorMsg, Texture2D>> fetch(Url url) {
      new WWW(url.url);
      return new CancellableFuture<Either<ErrorMsg, Texture2D>>(Future<Either<ErrorMsg, Texture2D>>.unfulfilled, () => { });
    }
  }
}
