/*
 * On request, snaps the SpriteRenderer's alpha to fully transparent or fully opaque and keeps its
 * RGB.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.MagicForfest
{
    [RequireComponent(typeof(SpriteRenderer))]
    class ClampSpriteA : MonoBehaviour, IMB_Awake
    {
        /// <summary>
        /// Assigned in Awake, so calling ClampAlpha before Awake finds it null.
        /// </summary>
        SpriteRenderer _sr;
        public void Awake()
        {
            _sr = gameObject.GetComponent<SpriteRenderer>();
        }

        public void ClampAlpha()
        {
            // An alpha of 0.5 or less becomes 0 and anything above becomes 1; for example 0.5
            // gives 0 and 0.51 gives 1.
            if (_sr.color.a <= 0.5f)
                _sr.color = new Vector4(_sr.color.r, _sr.color.g, _sr.color.b, 0);
            else
                _sr.color = new Vector4(_sr.color.r, _sr.color.g, _sr.color.b, 1);
        }
    }
}
