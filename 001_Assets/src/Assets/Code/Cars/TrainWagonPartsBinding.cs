/*
 * Repaints a train wagon to match a chosen car. paintTrainWagonParts looks for a
 * TrainColorsBinding under the given CarSprites and gives each part material to every renderer in
 * the matching array here. It then swaps the first-wagon body sprites for copies of the binding's
 * prefab. If no binding is found, nothing on the wagon changes and an error is logged.
 */
using System.Collections.Generic;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Cars {
    public class TrainWagonPartsBinding : MonoBehaviour {
        [NotNull] [SerializeField] private SpriteRenderer[] wheels;
        [NotNull] [SerializeField] private SpriteRenderer[] wheelProtection;
        [NotNull] [SerializeField] private SpriteRenderer[] bigRoof;
        [NotNull] [SerializeField] private SpriteRenderer[] door;
        [NotNull] [SerializeField] private SpriteRenderer[] frame;
        [NotNull] [SerializeField] private SpriteRenderer[] halfWall;
        [NotNull] [SerializeField] private SpriteRenderer[] box;
        [NotNull] [SerializeField] private SpriteRenderer[] smallRoof;
        [NotNull] [SerializeField] private SpriteRenderer[] trunk;
        [SerializeField] private UnityOptionGameObject firstWagonBodySprites;

        public void paintTrainWagonParts(CarSprites carSprites) {
            var trainColorsBindingOpt = carSprites.gameObject.GetComponentInChildren<TrainColorsBinding>().opt();

            if (trainColorsBindingOpt.isSome) {
                var trainColorsBinding = trainColorsBindingOpt.get;
                setMaterials(bigRoof, trainColorsBinding.bigRoof);
                setMaterials(box, trainColorsBinding.box);
                setMaterials(door, trainColorsBinding.door);
                setMaterials(frame, trainColorsBinding.frame);
                setMaterials(halfWall, trainColorsBinding.halfWall);
                setMaterials(smallRoof, trainColorsBinding.smallRoof);
                setMaterials(trunk, trainColorsBinding.trunk);
                setMaterials(wheelProtection, trainColorsBinding.wheelProtection);
                setMaterials(wheels, trainColorsBinding.wheels);

                // Iterating an option visits its value only when one is set, so this runs only if
                // both this wagon's object and the binding's prefab exist. The old object is
                // deactivated and a copy of the prefab takes its place under the same parent.
                foreach (var wagonWithCharacter in firstWagonBodySprites.value) {
                    foreach (var newWagonWithCharacter in trainColorsBinding.firstWagonBodySpritesPrefab.value) {
                        var wagonWithCharacterParent = wagonWithCharacter.transform.parent;
                        wagonWithCharacter.SetActive(false);
                        // Passing false keeps the prefab's local transform relative to the parent,
                        // and the local position is then reset to the parent's origin.
                        var characterWagonCopy = Object.Instantiate(newWagonWithCharacter, wagonWithCharacterParent, false);
                        characterWagonCopy.transform.localPosition = Vector3.zero;
                        characterWagonCopy.SetActive(true);
                    }
                }
            }
            else {
                Log.d.error($"{nameof(TrainColorsBinding)} is not found on {nameof(CarSprites)}");
            }
        }

        /// <summary>
        /// Gives the same material to every renderer in the array; an empty array changes nothing.
        /// </summary>
        static void setMaterials(IEnumerable<SpriteRenderer> renderers, Material material) {
            foreach (var spriteRenderer in renderers) spriteRenderer.material = material;
        }
    }
}
