// Replacement of the framework's CfgSubVer: the sub-version of a game config's format, next to its version.
using System;

namespace com.beltelor.LORVARELGame.Configuration {
  public struct CfgSubVer : IEquatable<CfgSubVer> {
    public readonly int value;
    public CfgSubVer(int value) { this.value = value; }

    public bool Equals(CfgSubVer other) => value == other.value;
    public override bool Equals(object obj) => obj is CfgSubVer other && Equals(other);
    public override int GetHashCode() => value;
    public override string ToString() => $"{nameof(CfgSubVer)}({value})";
  }
}
