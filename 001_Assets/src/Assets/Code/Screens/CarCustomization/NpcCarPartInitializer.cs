/*
 * On Start, applies the set color data to one car part's sprites through the given material
 * factory.
 */
using Assets.Code.Cars.Customizable;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization
{
    public class NpcCarPartInitializer : MonoBehaviour
    {
        [SerializeField, NotNull] private CarPartSprites _part;
        [SerializeField, NotNull] private ColorData _colorData;
        [SerializeField, NotNull] private CarMaterialFactory _materialFactory;

        public void Start()
        {
            _colorData.applyTo(_part, _materialFactory);
        }
    }
}
