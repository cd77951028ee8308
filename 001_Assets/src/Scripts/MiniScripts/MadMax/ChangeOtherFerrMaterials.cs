/*
 * At Start, reads this object's Ferr2DT_PathTerrain material and forces it onto every terrain in
 * terrains, passing false for both ForceMaterial flags.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.MadMax
{
    [RequireComponent(typeof(Ferr2DT_PathTerrain))]
    internal class ChangeOtherFerrMaterials : MonoBehaviour, IMB_Start 
    {
        /// <summary>
        /// Filled in the inspector; an empty array changes nothing.
        /// </summary>
        [SerializeField] private Ferr2DT_PathTerrain[] terrains;

        public void Start()
        {
            var material = GetComponent<Ferr2DT_PathTerrain>().TerrainMaterial;

            foreach (var terrain in terrains)
            {
                terrain.ForceMaterial(material, false, false);
            }
        }
    }
}
