/*
 * Gives a monster its own hit points. Each 2D collision or trigger contact passing CheckLayers
 * costs one point, with at most one hit per delayBeetwenHits seconds. hp is exposed as a reactive
 * value so other components can observe it. A hit that leaves hp at zero or below fires the death
 * events once and can destroy the object after destroyAfter seconds. Any other hit fires the
 * take-damage events.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Assets.modules.code_events.Events;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager
{
    class MonsterHealth : MonoBehaviour, IMB_OnCollisionEnter2D, IMB_OnTriggerEnter2D, IMB_Awake, IMB_OnEnable
    {
        [SerializeField, FormerlySerializedAs("hp")] public int startingHp = 3;
        public LayerMask layerMask = 0;
        public float delayBeetwenHits = .5f;
        public bool alsoUseTags = false;
        
        [TextField(TextFieldType.Tag)]
        public string tagMask = Tags.Untagged;
        
        [SerializeField] private bool destroyAfterDeath = false;
        [SerializeField] private float destroyAfter = 0f;

        [SerializeField, NotNull, CreateDerived] private CodeEvent[] onTakeDamageEvent = CodeEvent.empty;
        [SerializeField, NotNull, CreateDerived] private CodeEvent[] onDeathEvent = CodeEvent.empty;
        
        public UnityEvent onTakeDamage = null;
        public UnityEvent onDeath = null;

        private float savedTime = 0;
        private bool deathTriggered = false;

        /// <summary>
        /// Created in Awake from startingHp, so hp is unset until Awake has run.
        /// </summary>
        private IRxRef<int> _hp;
        [Inspect, ReadOnly, Expandable(false)] public IRxVal<int> hp => _hp;

        public void Awake() {
            _hp = RxRef.a(startingHp);
        }

        public void OnCollisionEnter2D(Collision2D collision) {
            if (CheckLayers(collision.gameObject) && this.enabled) DealDamage();
        }

        public void OnTriggerEnter2D(Collider2D collision) {
            if (CheckLayers(collision.gameObject) && this.enabled) DealDamage();
        }
        
        bool CheckLayers(GameObject collisionGameObject) {
            var layer1 = collisionGameObject.layer;
            // Tests the object's layer bit in the mask; for example, layer 8 is bit 256, and if
            // that bit is clear the contact is ignored.
            if ((1 << layer1 & layerMask) == 0) return false;

            if (alsoUseTags) {
                var tag = collisionGameObject.tag;
                if (tag != tagMask) return false;
            }
            return true;
        }

        public void DealDamage() {
            // savedTime is the end of the cooldown. A hit at t = 2 with a 0.5 delay blocks every
            // contact until t is above 2.5; because of >=, a hit exactly at 2.5 is still blocked.
            if (savedTime >= Time.time) return;
            savedTime = Time.time + delayBeetwenHits;

            // Hits after death keep lowering hp below zero and still consume the cooldown.
            _hp.value--;
            if (_hp.value <= 0) {
                if (!deathTriggered) {
                    onDeath.Invoke();
                    onDeathEvent.invoke();
                    if (destroyAfterDeath)
                        Destroy(this.gameObject, destroyAfter);
                }
                // Set after the first death so repeated hits at or below zero never re-fire the
                // death events or destroy again.
                deathTriggered = true;
            }
            else {
                onTakeDamage.Invoke();
                onTakeDamageEvent.invoke();
            }
        }

        public void OnEnable() {}
    }
}
