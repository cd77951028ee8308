/*
 * Drives the on-screen feedback for a touch-driven block action: a fill-image progress indicator,
 * one mining animation per tool, a looping scale tween plus particles on the block being mined,
 * and inspector-wired events for the start and each completion state. The MonoBehaviour only holds
 * serialized references; its nested Init wires them to a stream of optional mining interactions
 * and to the tool upgrade models, keeping its subscriptions in one tracker. Each new interaction
 * value disposes the previous block's effects and may start new ones; an empty value fades the
 * indicator out. Callers then push progress, position, completion states and missing-tool notices
 * through Init's public methods, and must dispose Init to tear the wiring down.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Code.Blocks.MinecraftUpgradables;
using static Assets.Code.Screens.PlayUI.MinecraftPlayUI.Init;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Forwarders;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Blocks {
    /**
     * OnActionCompleted is called when an action is completed successfully
     * OnActionCancelled is called when the player lifts up the finger
     * OnActionInvalid is called when the player tries to mine unminable block, is out of blocks to place, etc
     * OnActionInterrupted is called when an action is interrupted with a new action
     * I.E. the player moves touch from one spot to another and starts a new action
     */
    [Help(HelpType.Info, helpInformation, Position = HelpPosition.Before)]
    public class BlockActionIndicator : MonoBehaviour, IMB_Awake {
        /// <summary>
        /// Attribute arguments must be compile-time constants, so the inspector help text is kept
        /// as a const string rather than read from the doc comment above.
        /// </summary>
        const string helpInformation = "OnActionCompleted is called when an action is completed successfully\nOnActionCancelled is called when the player lifts up the finger\nOnActionInvalid is called when the player tries to mine unminable block, is out of blocks to place, etc\nOnActionInterrupted is called when an action is interrupted with a new action\nI.E. the player moves touch from one spot to another and starts a new action";

        /// <summary>
        /// Hidden in Awake, shown and reset whenever any tool animation starts, and hidden again
        /// when the fade-out timeline ends or a missing-tool notice arrives.
        /// </summary>
        [SerializeField, NotNull] GameObject breakingIndicatorGameObject = null;
        /// <summary>
        /// Its fillAmount shows action progress and its alpha is what the fade-out timeline
        /// animates.
        /// </summary>
        [SerializeField, NotNull] Image breakingIndicatorImage          = null;
        /// <summary>
        /// Holds the shared scale tween and the per-block-type bindings that updateMiningVFX looks
        /// up.
        /// </summary>
        [SerializeField, NotNull] WhileMiningVFX whileMiningVfx         = null;

        /// <summary>
        /// Each of these five effects is driven by its own ToolIndicatorData in Init, matched to
        /// one MiningTools.MiningTool value.
        /// </summary>
        [SerializeField, NotNull] VisualMineEffect pickaxe        = null;
        [SerializeField, NotNull] VisualMineEffect axe            = null;
        [SerializeField, NotNull] VisualMineEffect shovel         = null;
        [SerializeField, NotNull] VisualMineEffect waterBucket    = null;
        [SerializeField, NotNull] VisualMineEffect lavaBucket     = null;
        [SerializeField, NotNull] NoToolIndicator noToolIndicator = null;

        /// <summary>
        /// The indicator starts hidden, so it becomes visible only after a tool animation reports
        /// Start.
        /// </summary>
        public void Awake() => breakingIndicatorGameObject.SetActive(false);

        /// <summary>
        /// onActionStart fires from Init when any tool's animation state becomes Start; the other
        /// four arrays are fired by invokeCompletion, one per CompletionState.
        /// </summary>
        [SerializeField, CreateDerived, NotNull] CodeEvent[] onActionStart       = CodeEvent.empty;
        [SerializeField, CreateDerived, NotNull] CodeEvent[] onActionCompleted   = CodeEvent.empty;
        [SerializeField, CreateDerived, NotNull] CodeEvent[] onActionCancelled   = CodeEvent.empty;
        [SerializeField, CreateDerived, NotNull] CodeEvent[] onActionInvalid     = CodeEvent.empty;
        [SerializeField, CreateDerived, NotNull] CodeEvent[] onActionInterrupted = CodeEvent.empty;

        [Serializable]
        class WhileMiningVFX {
            /// <summary>
            /// Default scale tween for every bound block type that leaves its own override empty.
            /// </summary>
            [SerializeField, Help(HelpType.Info, "Tween used here scales mined blocks transform specified in \"SpriteParent\" field." +
                                                 "It uses forever yoyo loop.")]
            TweenParameters _scaleTweenParameters = null;
            public TweenParameters scaleTweenParameters { get { return _scaleTweenParameters; } }

            /// <summary>
            /// A block whose type has no entry here gets no scale tween, no particles and no impact
            /// events while being mined.
            /// </summary>
            [SerializeField] BlockBindingParameters[] _blockBindingParameters = null;
            public BlockBindingParameters[] blockBindingParameters { get { return _blockBindingParameters; } }

            [Serializable]
            public class TweenParameters {
                [SerializeField] Vector3 _startValue = Vector3.zero;
                public Vector3 startValue { get { return _startValue; } }

                [SerializeField] Vector3 _endValue  = Vector3.zero;
                public Vector3 endValue { get { return _endValue; } }

                /// <summary>
                /// Passed as the tween duration; ToString prints it with a seconds suffix.
                /// </summary>
                [SerializeField] float _duration = 1;
                public float duration { get { return _duration; } }

                public override string ToString() => $"{_startValue} to {_endValue}: {_duration}s";
            }

            [Serializable]
            public class BlockBindingParameters {
                [SerializeField, NotNull] BlockType _blockType = null;
                public BlockType blockType { get { return _blockType; } }

                [SerializeField, NotNull]
                ParticleSystem[] _particles = F.emptyArray<ParticleSystem>();
                public ParticleSystem[] particles { get { return _particles; } }

                /// <summary>
                /// Fired together with the particles each time a tool's animation end reaches
                /// hitFinished while this binding is the active one.
                /// </summary>
                [SerializeField, CreateDerived, NotNull] CodeEvent[] _onImpact = F.emptyArray<CodeEvent>();
                public CodeEvent[] onImpact { get { return _onImpact; } }

                [Serializable]
                public class UnityOptionScaleTweenParameters : UnityOption<TweenParameters> {}

                /// <summary>
                /// When set, replaces the shared scale tween for blocks of this type only.
                /// </summary>
                [SerializeField] UnityOptionScaleTweenParameters _overrideScaleTween = new UnityOptionScaleTweenParameters();
                public UnityOptionScaleTweenParameters overrideScaleTween { get { return _overrideScaleTween; } }

                /// <summary>
                /// Unity's implicit bool conversion is false for unassigned or destroyed objects,
                /// so such entries print as "Empty" instead of throwing on name.
                /// </summary>
                public override string ToString() => _blockType
                    ? $"Block type: {_blockType.name}"
                    : "Empty";
            }
        }

        /// <summary>
        /// invokeCompletion maps each value to exactly one event array and throws
        /// ArgumentOutOfRangeException for any other byte value.
        /// </summary>
        public enum CompletionState : byte {
            Completed,
            Cancelled,
            Invalid,
            Interrupted
        }

        /// <summary>
        /// Start begins a tool animation, Stop ends it after a started action, and ForceStop comes
        /// from a missing-tool notice.
        /// </summary>
        public enum MiningAnimations : byte { Start, Stop, ForceStop }

        public class Init : IDisposable {
            readonly BlockActionIndicator backing;
            /// <summary>
            /// Some(tool) shows the no-tool indicator and forces every tool animation to ForceStop;
            /// None only hides the indicator.
            /// </summary>
            readonly Subject<Option<MiningTools.MiningTool>> missingToolIndicator = new Subject<Option<MiningTools.MiningTool>>();
            readonly DisposableTracker tracker = new DisposableTracker();

            /// <summary>
            /// Effects of the block currently being mined; None when nothing is mined or the block
            /// type has no binding.
            /// </summary>
            Option<MineableBlockEffectsData> maybeMineableBlockEffectsData = Option<MineableBlockEffectsData>.None;

            /// <summary>
            /// Bundles everything that has to be undone when mining moves off a block.
            /// </summary>
            struct MineableBlockEffectsData : IDisposable, IEquatable<MineableBlockEffectsData> {
                readonly TweenManager scaleManager;
                readonly Block block;
                readonly ISubscription tweenDestructionTrackingSubscription;
                public readonly WhileMiningVFX.BlockBindingParameters vfx;

                /// <summary>
                /// Stops the looping tween, drops the destroy watcher and resets the sprite scale
                /// to one so a block left mid-loop is not stuck enlarged; the Unity bool check
                /// skips a destroyed block.
                /// </summary>
                public void Dispose() {
                    scaleManager.stop();
                    tweenDestructionTrackingSubscription.unsubscribe();

                    if (block) block.spritesParent.localScale = Vector3.one;
                }

                public MineableBlockEffectsData(
                    TweenManager scaleManager,
                    Block block,
                    ISubscription tweenDestructionTrackingSubscription,
                    WhileMiningVFX.BlockBindingParameters vfx
                ) {
                    this.scaleManager = scaleManager;
                    this.block = block;
                    this.tweenDestructionTrackingSubscription = tweenDestructionTrackingSubscription;
                    this.vfx = vfx;
                }

                #region Equality members

                public override string ToString() => $"MineableBlockEffectsData(scaleManager: {scaleManager}, block: {block}, tweenDestructionTrackingSubscription: {tweenDestructionTrackingSubscription}, vfx: {vfx})";

                /// <summary>
                /// Combines the four field hashes with the multiplier 397, counting null fields as
                /// 0; unchecked lets the multiplication wrap instead of throwing on overflow.
                /// </summary>
                public override int GetHashCode() {
                    unchecked {
                        int hashCode = 0;
                        hashCode = (hashCode * 397) ^ (scaleManager == null ? 0 : scaleManager.GetHashCode());
                        hashCode = (hashCode * 397) ^ (block == null ? 0 : block.GetHashCode());
                        hashCode = (hashCode * 397) ^ (tweenDestructionTrackingSubscription == null ? 0 : tweenDestructionTrackingSubscription.GetHashCode());
                        hashCode = (hashCode * 397) ^ (vfx == null ? 0 : vfx.GetHashCode());
                        return hashCode;
                    }
                }

                public bool Equals(MineableBlockEffectsData other) => scaleManager.Equals(other.scaleManager) && block.Equals(other.block) && tweenDestructionTrackingSubscription.Equals(other.tweenDestructionTrackingSubscription) && vfx.Equals(other.vfx);

                public override bool Equals(object obj) {
                    if (ReferenceEquals(null, obj)) return false;
                    return obj is MineableBlockEffectsData && Equals((MineableBlockEffectsData) obj);
                }

                public static bool operator ==(MineableBlockEffectsData left, MineableBlockEffectsData right) => left.Equals(right);

                public static bool operator !=(MineableBlockEffectsData left, MineableBlockEffectsData right) => !left.Equals(right);

                #endregion
            }

            /// <summary>
            /// Turns the shared interaction stream into an animation state for a single tool and
            /// feeds it, with the tool's upgrade visuals, into that tool's VisualMineEffect.
            /// </summary>
            class ToolIndicatorData {
                public readonly IRxVal<MiningAnimations> showMiningAnimations;

                public ToolIndicatorData(
                    IDisposableTracker tracker,
                    com.beltelor.TLPLib.Reactive.IObservable<Option<LoadingFinishedInit.MiningInteraction>> miningInteractionOpt,
                    com.beltelor.TLPLib.Reactive.IObservable<Unit> stopAnimations,
                    com.beltelor.TLPLib.Reactive.IObserver<Unit> miningAnimationEnd,
                    MiningTools.MiningTool miningTool,
                    UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> upgradeModel,
                    VisualMineEffect effect
                ) {
                    // Example: for the Axe instance, an interaction on a block mineable with Axe
                    // gives Start, while one mineable with Pickaxe, or no interaction at all,
                    // gives Stop.
                    var miningAnimationOpt = miningInteractionOpt.map(
                        opt => opt.valueOut(out var interaction) && miningTool == interaction.mineable.mineableWith
                            ? MiningAnimations.Start
                            : MiningAnimations.Stop
                    );
                    // Merges ForceStop on every stop request with only the Start values, so this
                    // stream carries commands rather than each Stop.
                    var emitAnimationCommand = stopAnimations.map(_ => MiningAnimations.ForceStop)
                       .join(
                            miningAnimationOpt.filter(a => a == MiningAnimations.Start)
                        );
                    // Remembers whether the last command was Start or ForceStop; it begins as
                    // ForceStop so a Stop arriving before any Start is dropped.
                    var lastStartOrForceStop = emitAnimationCommand.toRxVal(MiningAnimations.ForceStop);
                    // A Stop passes only right after a Start: if a missing-tool ForceStop already
                    // ended the animation, the following Stop is filtered out instead of ending it
                    // twice.
                    var shouldMineableLoopEnd = miningAnimationOpt.filter(
                        anim => anim == MiningAnimations.Stop && lastStartOrForceStop.value == MiningAnimations.Start
                    );

                    // Final state seen by the effect and by Init: Start, ForceStop or a filtered
                    // Stop, beginning as Stop.
                    showMiningAnimations = emitAnimationCommand.join(
                        shouldMineableLoopEnd
                    ).toRxVal(MiningAnimations.Stop);

                    // Tracked so that disposing Init disposes the effect; its visual follows the
                    // tool's current upgrade level.
                    tracker.track(
                        new VisualMineEffect.Init(
                            effect,
                            upgradeModel.currentLevel.map(level => level.data.visual),
                            showMiningAnimations,
                            miningAnimationEnd
                        )
                    );
                }
            }

            public Init(
                BlockActionIndicator backing,
                MinecraftUpgradeModels upgradeModels,
                com.beltelor.TLPLib.Reactive.IObservable<Option<LoadingFinishedInit.MiningInteraction>> miningInteractionOpt
            ) {
                this.backing = backing;

                // Shared end observer for all five tool effects; each value it receives triggers
                // impact particles and events on the current block.
                var hitFinished = new Subject<Unit>();

                // Only Some values stop animations, so cancelNoToolIndicator's None never emits
                // here.
                var noToolMissingTools = missingToolIndicator.filter(a => a.isSome).discardValue();
                var toolIndicatorDatas = new[] {
                    new ToolIndicatorData(tracker, miningInteractionOpt, noToolMissingTools, hitFinished, MiningTools.MiningTool.Pickaxe,     upgradeModels.pickaxe,     backing.pickaxe),
                    new ToolIndicatorData(tracker, miningInteractionOpt, noToolMissingTools, hitFinished, MiningTools.MiningTool.Axe,         upgradeModels.axe,         backing.axe),
                    new ToolIndicatorData(tracker, miningInteractionOpt, noToolMissingTools, hitFinished, MiningTools.MiningTool.Shovel,      upgradeModels.shovel,      backing.shovel),
                    new ToolIndicatorData(tracker, miningInteractionOpt, noToolMissingTools, hitFinished, MiningTools.MiningTool.WaterBucket, upgradeModels.waterBucket, backing.waterBucket),
                    new ToolIndicatorData(tracker, miningInteractionOpt, noToolMissingTools, hitFinished, MiningTools.MiningTool.LavaBucket,  upgradeModels.lavaBucket,  backing.lavaBucket)
                };

                // The alpha fade starts 0.25s into the timeline and runs 0.25s from 1 to 0, so the
                // indicator disappears about 0.5s after play, then is deactivated.
                var breakingIndicatorFadeOutTween =
                    TweenTimeline.builder()
                       .insert(0.25f, Tweener.tweenColorAlpha(backing.breakingIndicatorImage, 1f, 0f, Eases.linear, 0.25f))
                       .build()
                       .managed(0)
                       .addOnEndCallback(_ => backing.breakingIndicatorGameObject.SetActive(false));
                tracker.track(breakingIndicatorFadeOutTween);

                // Cancels any running fade and shows the indicator again with an empty fill at
                // full alpha, so a new action starts from a visible zero state.
                void invokeEndAnimationEffectsAndHideUI() {
                    breakingIndicatorFadeOutTween.stop();

                    backing.breakingIndicatorGameObject.SetActive(true);
                    backing.breakingIndicatorImage.fillAmount = 0;
                    var aColor = backing.breakingIndicatorImage.color;
                    aColor = aColor.withAlpha(1f);
                    backing.breakingIndicatorImage.color = aColor;
                }

                tracker.track(new NoToolIndicator.Init(backing.noToolIndicator, missingToolIndicator));
                // Merges the animation states of all five tools; any Start fires onActionStart and
                // resets the indicator.
                toolIndicatorDatas.Select(data => data.showMiningAnimations)
                   .ToArray()
                   .joinAll()
                   .filter(
                        a => a == MiningAnimations.Start
                    )
                   .subscribe(
                        tracker, _ => {
                            backing.onActionStart.invoke();
                            invokeEndAnimationEffectsAndHideUI();
                        }
                    );

                // Values arrive only while block effects exist, so a hit on an unbound block type
                // plays nothing.
                hitFinished.collect(_ => maybeMineableBlockEffectsData)
                   .subscribe(
                        tracker,
                        data => {
                            foreach (var particle in data.vfx.particles) {
                                particle.Play();
                            }

                            data.vfx.onImpact.invoke();
                        }
                    );

                // Every interaction value refreshes the block effects; an empty one also starts
                // the fade-out of the indicator.
                miningInteractionOpt.subscribe(
                    tracker,
                    interactionOpt => {
                        updateMiningVFX(
                            interactionOpt.map(a => a.block)
                        );

                        if (interactionOpt.isNone) {
                            breakingIndicatorFadeOutTween.play();
                        }
                    }
                );
            }

            /// <summary>
            /// Disposes the old block's effects first, so switching blocks never leaves two scale
            /// loops running or an old block scaled.
            /// </summary>
            void updateMiningVFX(Option<Block> blockOpt) {
                foreach (var data in maybeMineableBlockEffectsData)
                    data.Dispose();

                // Yields None when there is no block or no binding for its type, in which case no
                // new effects are created.
                var blockWithVfxOpt =
                    from block in blockOpt
                    from vfx in backing.whileMiningVfx.blockBindingParameters.find(p => p.blockType == block.blockType)
                    select F.t(block, vfx);

                maybeMineableBlockEffectsData = blockWithVfxOpt.map(tpl => {
                    var (block, vfx) = tpl;
                    // The binding's override wins; otherwise the shared tween parameters apply.
                    var scaleTween       = vfx.overrideScaleTween.value.getOrElse(backing.whileMiningVfx.scaleTweenParameters);
                    var blockSpriteTrans = block.spritesParent;
                    // The scale loops back and forth until stopped, from startValue to endValue
                    // over the duration.
                    var blockScaleManager = Tweener.tweenScale(
                            blockSpriteTrans,
                            scaleTween.startValue,
                            scaleTween.endValue,
                            Eases.linear,
                            scaleTween.duration
                        )
                       .managed(TweenManager.Loop.foreverYoYo, 0, 0f);

                    // If the sprite object is destroyed mid-loop the tween is stopped; the
                    // subscription is kept so Dispose can cancel it when mining moves elsewhere.
                    var tweenDestructionTrackingSubscription =
                        blockSpriteTrans.gameObject.EnsureComponent<OnDestroyForwarder>().onEvent.onCompleteCancellable(
                            _ => blockScaleManager.stop()
                        );
                    blockScaleManager.play();
                    return new MineableBlockEffectsData(
                        blockScaleManager,
                        block,
                        tweenDestructionTrackingSubscription,
                        vfx
                    );
                });
            }

            /// <summary>
            /// Besides showing the no-tool indicator, this push forces every tool animation to
            /// ForceStop and hides the progress indicator at once.
            /// </summary>
            public void invokeNoToolIndicator(MiningTools.MiningTool tool) {
                missingToolIndicator.push(tool.some());
                backing.breakingIndicatorGameObject.SetActive(false);
            }

            /// <summary>
            /// Hides the no-tool indicator only; animations restart on the next Start from the
            /// interaction stream.
            /// </summary>
            public void cancelNoToolIndicator() => missingToolIndicator.push(F.none_);

            public void invokeCompletion(CompletionState completionState) {
                switch (completionState) {
                    case CompletionState.Completed:
                        backing.onActionCompleted.invoke();
                        break;
                    case CompletionState.Cancelled:
                        backing.onActionCancelled.invoke();
                        break;
                    case CompletionState.Invalid:
                        backing.onActionInvalid.invoke();
                        break;
                    case CompletionState.Interrupted:
                        backing.onActionInterrupted.invoke();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(completionState), completionState, null);
                }
            }

            public void setPosition(Vector3 position) => backing.transform.position = position;

            /// <summary>
            /// Image.fillAmount is clamped by Unity to the range 0 to 1, so values outside it show
            /// as empty or full.
            /// </summary>
            public void updatePercentage(Percentage p) => backing.breakingIndicatorImage.fillAmount = p.value;

            /// <summary>
            /// Disposing the tracker ends every subscription first, then the current block's tween
            /// is stopped and its scale reset.
            /// </summary>
            public void Dispose() {
                tracker.Dispose();

                foreach (var data in maybeMineableBlockEffectsData)
                    data.Dispose();
            }
        }
    }
}
