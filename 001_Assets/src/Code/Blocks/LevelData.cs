using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>One level of an upgrade: what it gives and what it costs in coins.</summary>
  [Serializable]
  public class LevelData<Data> {
    [SerializeField] Data _data;
    [SerializeField] int _price;

    public LevelData(Data data, int price) {
      _data = data;
      _price = price;
    }

    public Data data => _data;
    public int price => _price;

    public override string ToString() => $"{nameof(LevelData<Data>)}(data: {_data}, price: {_price})";
  }
}
