// Replacement of the library's AssetLoader: loads an asset by name from a directory of the Resources folders through
// the engine's Resources.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Filesystem;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.ResourceReference {
  public class AssetLoader<A> : IAssetLoader<A> where A : UnityEngine.Object {
    public string assetRuntimeResourcePath { get; }

    /// <param name="assetEditorResourceDirectory">where the editor writes the asset (inside a Resources folder)</param>
    public AssetLoader(string assetName, string assetRuntimeResourceDirectory, PathStr assetEditorResourceDirectory) {
      assetRuntimeResourcePath = string.IsNullOrEmpty(assetRuntimeResourceDirectory)
        ? assetName : $"{assetRuntimeResourceDirectory}/{assetName}";
    }

    public A loadSync() {
      var asset = Resources.Load<A>(assetRuntimeResourcePath);
      if (!asset) throw new Exception($"No {typeof(A).Name} in resources at '{assetRuntimeResourcePath}'!");
      return asset;
    }

    public Tpl<IAsyncOperation, Future<A>> loadASync() {
      var request = Resources.LoadAsync<A>(assetRuntimeResourcePath);
      var future = Future<A>.async(out var promise);
      var operation = new Operation(request);
      ASync.StartCoroutine(operation.complete(promise, assetRuntimeResourcePath));
      return F.t<IAsyncOperation, Future<A>>(operation, future);
    }

    public IAssetLoader<B> map<B>(Func<A, B> mapper) => new Mapped<B>(this, mapper);

    sealed class Operation : IAsyncOperation {
      readonly ResourceRequest request;
      public Operation(ResourceRequest request) { this.request = request; }

      public System.Collections.IEnumerator complete(Promise<A> promise, string path) {
        yield return request;
        if (request.asset is A asset) promise.complete(asset);
        else Debug.LogError($"No {typeof(A).Name} in resources at '{path}'!");
      }
    }

    sealed class Mapped<B> : IAssetLoader<B> {
      readonly AssetLoader<A> source;
      readonly Func<A, B> mapper;

      public Mapped(AssetLoader<A> source, Func<A, B> mapper) {
        this.source = source;
        this.mapper = mapper;
      }

      public string assetRuntimeResourcePath => source.assetRuntimeResourcePath;
      public B loadSync() => mapper(source.loadSync());

      public Tpl<IAsyncOperation, Future<B>> loadASync() {
        var loading = source.loadASync();
        return F.t(loading._1, loading._2.map(mapper));
      }

      public IAssetLoader<C> map<C>(Func<B, C> f) => new Mapped<C>(source, a => f(mapper(a)));
    }
  }
}
