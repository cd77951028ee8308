using System.Collections.Generic;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.modules.legacy_block_bar {
  /// <summary>
  /// A row of <see cref="maxActions"/> blocks, the first <see cref="activeActions"/> of them shown active
  /// (hit points, ammo, pages). A click on a block gives its number, from 1.
  /// </summary>
  public class BlockBar : MonoBehaviour {
    [SerializeField, NotNull] Image _blockPrefab;
    [SerializeField, NotNull] Transform _container;
    [SerializeField, NotNull] Sprite _activeSprite, _inactiveSprite;

    readonly List<Image> blocks = new List<Image>();
    readonly Subject<int> _click = new Subject<int>();
    long _activeActions;

    public IObservable<int> click => _click;

    public uint maxActions {
      get => (uint) blocks.Count;
      set {
        while (blocks.Count > value) {
          Destroy(blocks[blocks.Count - 1].gameObject);
          blocks.RemoveAt(blocks.Count - 1);
        }
        while (blocks.Count < value) {
          var block = Instantiate(_blockPrefab, _container);
          block.gameObject.SetActive(true);
          var number = blocks.Count + 1;
          block.gameObject.EnsureComponent<UIClickForwarder>().onClick.subscribe(block.gameObject, _ => _click.push(number));
          blocks.Add(block);
        }
        refresh();
      }
    }

    /// <summary>As a long: it is set from counts kept as uint (hit points, ammo) and from int page numbers.</summary>
    public long activeActions {
      get => _activeActions;
      set {
        _activeActions = value;
        refresh();
      }
    }

    void refresh() {
      for (var i = 0; i < blocks.Count; i++) blocks[i].sprite = i < _activeActions ? _activeSprite : _inactiveSprite;
    }
  }
}
