// Replacement of the library's SingleItemLoader: holds the item of the current loader, loaded in the background. A new
// loader replaces the item (a load still going for an old loader is dropped); no loader, no item.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.TLPLib.ResourceReference {
  public sealed class SingleItemLoader<A> {
    public readonly IRxRef<Option<ILoader<A>>> currentLoader = RxRef.a(F.none<ILoader<A>>());

    readonly IRxRef<Either<Option<IAsyncOperation>, A>> _itemState =
      RxRef.a(Either<Option<IAsyncOperation>, A>.Left(F.none<IAsyncOperation>()));
    /// <summary>The loaded item, or the operation loading it (none without a loader).</summary>
    public IRxVal<Either<Option<IAsyncOperation>, A>> itemState => _itemState;

    int loads;

    public SingleItemLoader() {
      currentLoader.subscribe(NoOpDisposableTracker.instance, loaderOpt => {
        var load = ++loads;
        if (!loaderOpt.valueOut(out var loader)) {
          _itemState.value = Either<Option<IAsyncOperation>, A>.Left(F.none<IAsyncOperation>());
          return;
        }
        var loading = loader.loadASync();
        _itemState.value = Either<Option<IAsyncOperation>, A>.Left(F.some(loading._1));
        loading._2.onComplete(item => {
          if (load == loads) _itemState.value = Either<Option<IAsyncOperation>, A>.Right(item);
        });
      });
    }
  }
}
