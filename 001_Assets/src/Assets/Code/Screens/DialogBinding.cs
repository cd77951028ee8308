/*
 * Fills a dialog prefab's text, close button, input field, overlay and action buttons, either as a
 * plain floating window or as a modal dialog. Both modal entry points delegate to the generic
 * setupForModalDialog. Each supplies functions that pull the label, the button type and the
 * resulting action out of its own button data. The input variant reads the field's text when a
 * button is clicked. The generic version destroys buttons left by a previous call, builds one or
 * two new ones, and returns one observable that merges close clicks with button clicks, each
 * mapped to its action.
 */
using System;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Assets.Code.Screens.Dialog;
using Code.Screens.Dialog;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class DialogBinding : MonoBehaviour
    {
        [SerializeField, NotNull] Text _text = null;
        [SerializeField, NotNull] GameObject _closeButton = null;
        [SerializeField, NotNull] DialogButtonPrefab _positiveButton = null;
        [SerializeField, NotNull] DialogButtonPrefab _negativeButton = null;
        [SerializeField, NotNull] Transform _buttonsContainer = null;
        [SerializeField, NotNull] InputField _input = null;
        [SerializeField, NotNull] GameObject _overlay = null;
        [SerializeField] float _animationDuration = 0.4f;
        public GameObject overlay { get { return _overlay; } }
        public float animationDuration { get { return _animationDuration; } }

        /// <summary>
        /// Buttons created by the last modal setup, kept so the next setup can destroy them instead
        /// of stacking new ones in the container.
        /// </summary>
        Option<DialogButton> firstButtonOpt = Option<DialogButton>.None;
        Option<DialogButton> secondButtonOpt = Option<DialogButton>.None;

        void commonSetup(string body)
        {
            _text.text = body;
        }

        /// <summary>
        /// Shows only the body text: the overlay, close button and input are hidden, and no buttons
        /// are created or removed.
        /// </summary>
        public void setupForFloatingWindow(string body)
        {
            commonSetup(body);
            _overlay.SetActive(false);
            _closeButton.SetActive(false);
            _input.gameObject.SetActive(false);
        }

        public com.beltelor.TLPLib.Reactive.IObservable<ModalDialog.ButtonAction> setupForModalDialog(
            string body,
            These<ModalDialog.ButtonData, ModalDialog.ButtonData> buttons,
            bool showClose,
            ModalDialog.ButtonAction closeAction
        ) {
            return setupForModalDialog(
                body, buttons, showClose, closeAction, false,
                b => b.common,
                b => b.action
            );
        }

        public com.beltelor.TLPLib.Reactive.IObservable<ModalDialog.ButtonAction> setupForModalInputDialog(
            string body,
            string inputPlaceholder,
            These<ModalInputDialog.ButtonData, ModalInputDialog.ButtonData> buttons,
            bool showClose,
            ModalDialog.ButtonAction buttonAction
        ) {
            // The field is reset to empty on every setup, so text from an earlier use is not
            // passed to the next button action.
            var placeholder = _input.placeholder.GetComponent<Text>();
            placeholder.text = inputPlaceholder;
            _input.text = "";
            return setupForModalDialog(
                body, buttons, showClose, buttonAction, true,
                b => b.common,
                (b => b.action(_input.text))
            );
        }

        public com.beltelor.TLPLib.Reactive.IObservable<ModalDialog.ButtonAction> setupForModalDialog<BtnData>(
            string body,
            These<BtnData, BtnData> buttons,
            bool showClose,
            ModalDialog.ButtonAction closeAction,
            bool showInput,
            Fn<BtnData, ModalDialog.ButtonCommonData> extractCommonData,
            Fn<BtnData, ModalDialog.ButtonAction> extractAction
        ) {
            commonSetup(body);

            _overlay.SetActive(true);

            _closeButton.SetActive(showClose);
            _input.gameObject.SetActive(showInput);

            // Only ButtonType.POSITIVE gets the positive prefab; any other type gets the negative
            // one. The click stream is mapped per emission, so extractAction runs on each click,
            // which lets the input variant read the current text.
            Fn<BtnData, Tpl<DialogButton, com.beltelor.TLPLib.Reactive.IObservable<ModalDialog.ButtonAction>>> createButton = data => {
                var commonData = extractCommonData(data);
                var type = commonData.type;
                var backing = UnityEngine.Object.Instantiate(
                    type == ModalDialog.ButtonType.POSITIVE ? _positiveButton.prefab : _negativeButton.prefab,
                    _buttonsContainer
                );
                backing.text.text = commonData.text;
                return F.t(backing, backing.clickForwarder.onClick.map(_ => extractAction(data)));
            };

            foreach (var button in firstButtonOpt) UnityEngine.Object.Destroy(button.gameObject);
            // The field is named explicitly because the local secondButtonOpt declared below
            // shadows it.
            foreach (var button in this.secondButtonOpt) UnityEngine.Object.Destroy(button.gameObject);

            var buttons2 = buttons.asTuple();
            var firstButton = createButton(buttons2._1);
            // The first element is always a button and the second is optional, so a dialog gets
            // one or two buttons.
            var secondButtonOpt = buttons2._2.map(createButton);
            // Close clicks emit closeAction, and each button's clicks emit that button's action,
            // all on one merged stream.
            var observable =
                _closeButton.uiClick().map(_ => closeAction)
                    .join(firstButton._2);
            foreach (var button in secondButtonOpt)
                observable = observable.join(button._2);

            this.firstButtonOpt = firstButton._1.some(); 
            this.secondButtonOpt = secondButtonOpt.map(button => button._1);

            return observable;
        }
    }
}
