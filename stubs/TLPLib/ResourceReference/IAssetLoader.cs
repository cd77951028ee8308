// Replacement of the library's IAssetLoader: loads one asset from the Resources folders, at once or in the background.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.ResourceReference {
  public interface IAssetLoader<A> : ILoader<A> {
    /// <summary>The asset's path under the Resources folders.</summary>
    string assetRuntimeResourcePath { get; }
    /// <summary>A loader of what the mapper makes of this one's asset.</summary>
    IAssetLoader<B> map<B>(Func<A, B> mapper);
  }
}
