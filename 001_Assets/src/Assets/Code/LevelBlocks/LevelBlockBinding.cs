/*
 * Holds a level block's start, end and spawn points and keeps them on the z = 0 plane. The block
 * hides itself on Awake unless activate was called first. The editor help box shows an error for
 * unset references or for points that are not direct children. destroyEnemyBikers removes
 * motorcycle cars under the block, including inactive ones.
 */
using AdvancedInspector;
using Assets.Code;
using Smooth.Pools;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.LevelBlocks {
  public class LevelBlockBinding : MonoBehaviour, IMB_Awake, IMB_OnValidate, IMB_OnDrawGizmosSelected {

    public float deathOffset = -40;
    [Help("errorMsg"), NotNull] public Transform startPos;
    [Help("errorMsg"), NotNull] public Transform endPos;
    [Help("errorMsg"), NotNull] public Transform spawnPos;
    /// <summary>
    /// activate clears this flag before calling SetActive(true). Otherwise the Awake triggered by
    /// that first activation would hide the block again at once.
    /// </summary>
    bool shouldDisableOnAwake = true;

    HelpItem errorMsg() {
      if (refNotSet)
        return new HelpItem(HelpType.Error, "Missing references");
      var parentsAreSet = isParent(startPos) && isParent(endPos) && isParent(spawnPos);

      if (!parentsAreSet)
        return new HelpItem(HelpType.Error, "One of the fields parent is not this object");

      return null;
    }

    /// <summary>
    /// Only a direct child passes this check; a deeper descendant fails.
    /// </summary>
    bool isParent(Transform trans) => trans.parent == transform;

    public void Awake() {
      if (shouldDisableOnAwake) {
        gameObject.SetActive(false);
      }
    }

    public void OnValidate() {
      resetAxisZ(startPos);
      resetAxisZ(endPos);
      resetAxisZ(spawnPos);
    }

    /// <summary>
    /// Keeps x and y and sets the world z to 0. Null references are skipped because OnValidate can
    /// run before the fields are assigned.
    /// </summary>
    static void resetAxisZ(Transform trans) {
      if (trans != null && trans.position.z != 0) {
        var zeroZvector = new Vector3(trans.position.x, trans.position.y);
        trans.position = zeroZvector;
      }
    }

    public void destroyEnemyBikers() {
      // The list is borrowed from a pool and handed back when the using block ends, so no new list
      // is allocated per call.
      using (var disposableList = ListPool<Car>.Instance.BorrowDisposable()) {
        var bikers = disposableList.value;
        // Passing true also collects cars on inactive children.
        GetComponentsInChildren(true, bikers);
        foreach (var biker in bikers) {
          if (biker.isMotorcycleOn)
            Destroy(biker.gameObject);
        }
      }
    }

    bool refNotSet => startPos == null || endPos == null || spawnPos == null;

    public void OnDrawGizmosSelected() {
      var startPosition = startPos.position;
      var endPosition = endPos.position;
      // The line marks the death height, deathOffset below the start point. Both ends take the
      // start point's y and z, so the line is horizontal.
      var startPositionWithOffset = new Vector3(startPosition.x, startPosition.y + deathOffset, startPosition.z);
      var endPositionWithOffset = new Vector3(endPosition.x, startPosition.y + deathOffset, startPosition.z);

      Debug.DrawLine(startPositionWithOffset, endPositionWithOffset, Color.red);
    }

    public void activate() {
      shouldDisableOnAwake = false;
      gameObject.SetActive(true);
    }

  }
}
