/*
 * Holds the material for each wagon part and an optional first-wagon prefab, which
 * TrainWagonPartsBinding reads from a car's children to repaint a train.
 */
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;

namespace Assets.Code.Cars {
    public class TrainColorsBinding : MonoBehaviour {
        public Material wheels;
        public Material wheelProtection;
        public Material bigRoof;
        public Material door;
        public Material frame;
        public Material halfWall;
        public Material box;
        public Material smallRoof;
        public Material trunk;
        public UnityOptionGameObject firstWagonBodySpritesPrefab;

    }
}
