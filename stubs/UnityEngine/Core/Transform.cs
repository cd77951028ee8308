// Stand-in for UnityEngine.Transform: the hierarchy with real position, rotation and scale maths.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class Transform : Component, IEnumerable {
    [SerializeField] Vector3 _localPosition = Vector3.zero;
    [SerializeField] Quaternion _localRotation = Quaternion.identity;
    [SerializeField] Vector3 _localScale = Vector3.one;
    Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    internal Transform() { }

    public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
    public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
    public Vector3 localScale { get => _localScale; set => _localScale = value; }
    public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

    public Vector3 position {
      get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
      set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
    }

    public Quaternion rotation {
      get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
      set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 point) {
      var inParent = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
      return _parent == null ? inParent : _parent.TransformPoint(inParent);
    }

    public Vector3 InverseTransformPoint(Vector3 point) {
      var inParent = _parent == null ? point : _parent.InverseTransformPoint(point);
      var unrotated = Quaternion.Inverse(_localRotation) * (inParent - _localPosition);
      return new Vector3(div(unrotated.x, _localScale.x), div(unrotated.y, _localScale.y), div(unrotated.z, _localScale.z));
    }
    static float div(float a, float b) => b == 0 ? 0 : a / b;

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

    /// <summary>Moves the object by a translation given in its own axes.</summary>
    public void Translate(Vector3 translation) => position += TransformDirection(translation);

    /// <summary>Turns the object by Euler angles (degrees) about its own axes.</summary>
    public void Rotate(float xAngle, float yAngle, float zAngle) =>
      localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

    public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
      var direction = worldPosition - position;
      if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, worldUp);
    }

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public Transform root => _parent == null ? this : _parent.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    /// <summary>Moves this transform to the end of its parent's children (drawn last in the UI).</summary>
    public void SetAsLastSibling() {
      // A root transform is left where it is in this stub, unlike Unity, where root objects have
      // their own order in the scene and this call moves one to the end of it.
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Add(this);
    }

    /// <summary>The child with this name, or the descendant at this path ("a/b"); inactive ones too; else null.</summary>
    public Transform Find(string n) {
      var t = this;
      foreach (var part in n.Split('/')) {
        t = t.children.Find(c => c.name == part);
        if (t == null) return null;
      }
      return t;
    }

    /// <summary>The place of this transform among its parent's children (0 for a root).</summary>
    public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);

    /// <summary>Moves this transform to that place among its parent's children.</summary>
    public void SetSiblingIndex(int index) {
      // A root is not moved here, while Unity's SetSiblingIndex also reorders a scene's root
      // objects.
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
    }

    /// <summary>Moves this transform to the start of its parent's children (drawn first in the UI).</summary>
    public void SetAsFirstSibling() {
      // As above, a root is left in place, unlike Unity, which moves it to the front of the
      // scene's roots.
      if (_parent == null) return;
      _parent.children.Remove(this);
      _parent.children.Insert(0, this);
    }

    public void SetParent(Transform parent) => SetParent(parent, true);
    public void SetParent(Transform parent, bool worldPositionStays) {
      if (_parent == parent) return;
      var wasActive = gameObject.activeInHierarchy;
      var worldPos = position;
      var worldRot = rotation;
      var worldScale = lossyScale;
      _parent?.children.Remove(this);
      _parent = parent;
      parent?.children.Add(this);
      if (worldPositionStays) {
        position = worldPos;
        rotation = worldRot;
        var parentScale = parent == null ? Vector3.one : parent.lossyScale;
        _localScale = new Vector3(div(worldScale.x, parentScale.x), div(worldScale.y, parentScale.y), div(worldScale.z, parentScale.z));
      }
      EngineLoop.activeChanged(gameObject, wasActive);
      // Only OnTransformParentChanged is sent here; Unity also sends OnTransformChildrenChanged to
      // the old and new parents, which this stub never does.
      foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>())
        if (mb.awoken) Messages.send(mb, "OnTransformParentChanged", null);
    }

    /// <summary>Gives this transform's values and place in the hierarchy to the one replacing it.</summary>
    internal void handOver(Transform to) {
      to._localPosition = _localPosition;
      to._localRotation = _localRotation;
      to._localScale = _localScale;
      to._parent = _parent;
      if (_parent != null) _parent.children[_parent.children.IndexOf(this)] = to;
      foreach (var child in children) child._parent = to;
      to.children.AddRange(children);
      children.Clear();
      _parent = null;
    }

    public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
  }
}
