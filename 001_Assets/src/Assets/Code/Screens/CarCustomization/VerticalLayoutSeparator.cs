/*
 * A text separator row for a dynamic vertical layout. Init sets its label and gives the layout its
 * rect.
 */
using System;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Components.ui;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.CarCustomization
{
    public class VerticalLayoutSeparator : MonoBehaviour
    {
        [SerializeField, NotNull] private RectTransform baseTransform;
        [SerializeField, NotNull] private Text text;

        /// <summary>
        /// Init wraps the disposable instance, so disposing the element releases that instance.
        /// </summary>
        public class Init : DynamicVerticalLayout.IElementView, IDisposable
        {
            private readonly Disposable<VerticalLayoutSeparator> backing;

            public Init(Disposable<VerticalLayoutSeparator> backing, string text)
            {
                this.backing = backing;
                // The label is set only once, at construction.
                backing.value.text.text = text;
            }

            public RectTransform rectTransform => backing.value.baseTransform;
            public void Dispose() => backing.Dispose();
        }
    }
}
