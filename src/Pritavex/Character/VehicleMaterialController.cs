/*
 * Repaints a vehicle model's materials from its entity's paint type, palette color and dirt.
 * Initialize stores the entity, clones the monochrome and camouflage material sets, and gathers
 * the renderers and the materials that have the dither property under this transform. UpdateDirt
 * and Repaint rely on that setup. Repaint first swaps each body material between its two paint
 * variants by name and regathers the lists, then writes palette values. UpdateDirt pushes a
 * quantized dirt level only when it changes. The cloned sets belong to this component and are
 * destroyed with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    public class VehicleMaterialController : MonoBehaviour
    {
        /// <summary>
        /// Token written into the "*" slot of a derived material name for plain paint; CAMOUFLAGE
        /// is the token for camouflage paint.
        /// </summary>
        public const string MONOCHROME = "00";

        public const string CAMOUFLAGE = "01";

        /// <summary>
        /// Dirt value that maps to a shader dirt level of 1. Larger values aren't clamped and give
        /// levels above 1.
        /// </summary>
        public const float MAX_DIRT = 30000f;

        //--------------------------------------------------------------------------------

        [NonSerialized]
        private List<Renderer> _renderers = new List<Renderer>();

        /// <summary>
        /// Materials on the gathered renderers that have the dither power property. UpdateDirt and
        /// Repaint write shader values only to these.
        /// </summary>
        [NonSerialized]
        private List<Material> _targetMaterials = new List<Material>();

        [NonSerialized]
        private IColorable _entity;

        /// <summary>
        /// Name prefixes that mark a material as body paint that can be swapped between the two
        /// variants.
        /// </summary>
        [NonSerialized]
        private string[] _bodyMaterialNames;

        /// <summary>
        /// Clones owned by this component, looked up by name during the swap and destroyed in
        /// OnDestroy.
        /// </summary>
        [NonSerialized]
        private Material[] _monochromeMaterials;

        [NonSerialized]
        private Material[] _camouflageMaterials;

        private bool _initialized;

        //--------------------------------------------------------------------------------

        public void Initialize(IColorable entity,
            string[] bodyMaterialNames,
            Material[] monochromeMaterials,
            Material[] camouflageMaterials)
        {
            _entity = entity;
            _bodyMaterialNames = bodyMaterialNames;
            _monochromeMaterials = monochromeMaterials.ToList().Select(CopyMaterial).ToArray();
            _camouflageMaterials = camouflageMaterials.ToList().Select(CopyMaterial).ToArray();

            _initialized = true;

            RebuildRenderersArray();
        }

        private Material CopyMaterial(Material src)
        {
            // Instantiate adds a "(Clone)" suffix to the copy's name, so the source name is
            // restored for the name lookup in SwitchMonochromeCamouflage.
            var mat = UnityEngine.Object.Instantiate(src);
            mat.name = src.name;
            return mat;
        }

        private void OnDestroy()
        {
            foreach (var material in _monochromeMaterials)
            {
                Destroy(material);
            }

            foreach (var material in _camouflageMaterials)
            {
                Destroy(material);
            }
        }

        private void RebuildRenderersArray()
        {
            _renderers.Clear();
            _targetMaterials.Clear();
            MakeRenderersArray(transform);
        }

        private void MakeRenderersArray(Transform p)
        {
            // A descendant with its own controller stops the walk, which leaves its subtree to
            // that controller. That descendant's own Renderer is still gathered by the parent's
            // loop.
            if (p != this.transform && p.GetComponent<VehicleMaterialController>() != null)
            {
                return;
            }

            // Only children are visited, so a Renderer on this object itself is never gathered.
            foreach (Transform child in p)
            {
                MakeRenderersArray(child);

                Renderer renderer = child.GetComponent<Renderer>();

                // Particle system renderers are skipped, so their materials are never repainted.
                if (renderer != null && !(renderer is ParticleSystemRenderer))
                {
                    //Instantiate materials
                    Material[] fromMaterials = renderer.materials;
                    Material[] toMaterials = new Material[fromMaterials.Length];
                    for (var i = 0; i < fromMaterials.Length; i++)
                    {
                        Material mTo = fromMaterials[i];
                        toMaterials[i] = mTo;

                        if (mTo.HasProperty(Const.DITHER_POWER_PROPERTY_NAME))
                        {
                            _targetMaterials.Add(mTo);
                        }
                    }

                    // Reading renderer.materials gives this renderer its own material instances,
                    // so shader edits through _targetMaterials don't reach shared assets.
                    renderer.materials = toMaterials;
                    _renderers.Add(renderer);
                }
            }
        }

        public void UpdateDirt()
        {
            // Quantizes the dirt ratio to 1/64 steps. Dirt 15000 gives floor(0.5*64)/64 = 0.5, and
            // dirt 1000 gives floor(2.13)/64 = 0.03125.
            float dirtyLevel = Mathf.Floor((_entity.GetDirt() / MAX_DIRT) * 64) / 64;
            // Material writes are skipped while the level is unchanged. _lastPropertyValue starts
            // at -1, so the first call always writes.
            if (dirtyLevel != _lastPropertyValue)
            {
                foreach (Material mat in _targetMaterials)
                {
                    mat.SetFloat(Const.DIRT_POWER_PROPERTY_NAME, dirtyLevel);
                }

                _lastPropertyValue = dirtyLevel;
            }
        }

        private void SwitchMonochromeCamouflage()
        {
            foreach (Renderer renderer in _renderers)
            {
                if (renderer == null)
                {
                    continue;
                }

                Material[] materialsOld = renderer.materials;
                // Removes everything from the first space on, such as the " (Instance)" suffix
                // Unity gives per-renderer copies. For example, "Hoge_00_A (Instance)" becomes
                // "Hoge_*_A".
                Regex trailingRegex = new Regex(@" .*$");
                for (var i = 0; i < materialsOld.Length; i++)
                {
                    var mat = materialsOld[i];
                    string newName = null;
                    Material newMat = null;

                    foreach (string bodyMaterialName in _bodyMaterialNames)
                    {
                        string derivedMaterialName =
                            trailingRegex
                                .Replace(
                                    mat.name.Replace("_00_", "_*_")
                                        .Replace("_01_", "_*_"), // Hoge_00_A_ICE_00016 -> Hoge_*_A_ICE_00016
                                    "");

                        // The first matching body prefix wins. A material that matches no prefix
                        // keeps its current material.
                        if (derivedMaterialName.StartsWith(bodyMaterialName))
                        {
                            newName = derivedMaterialName.Replace("*",
                                _entity.IsCamouflagePaint() ? CAMOUFLAGE : MONOCHROME); //Hoge_*_A -> Hoge_01_A
                            break;
                        }
                    }

                    // If no material in the chosen set has the derived name, the current material
                    // stays.
                    if (!string.IsNullOrEmpty(newName) && mat.name != newName)
                    {
                        newMat = (_entity.IsCamouflagePaint() ? _camouflageMaterials : _monochromeMaterials)
                            .Where(x => x.name == newName).FirstOrDefault();
                    }

                    if (newMat == null)
                    {
                        newMat = mat;
                    }

                    if (newMat != mat)
                    {
                        //Old material is needless
                        Destroy(mat);
                    }

                    materialsOld[i] = newMat;
                }

                renderer.materials = materialsOld;
            }

            // Regathers so _targetMaterials holds the materials now on the renderers rather than
            // the replaced ones.
            RebuildRenderersArray();
        }

        /// <summary>
        /// Last quantized level written by UpdateDirt. Repaint writes the unquantized ratio without
        /// updating this value, so UpdateDirt rewrites only when its own quantized level changes.
        /// </summary>
        private float _lastPropertyValue = -1;

        public void Repaint()
        {
            // The swap runs first because it rebuilds _targetMaterials, which the loop below
            // paints.
            SwitchMonochromeCamouflage();

            // The chassis id selects the palette row and the color index selects one entry in it.
            var colorInfo = Singleton<MasterManager>.Instance.ColorPalette.Find(_entity.GetChassisId())
                .ColorInfos[_entity.GetColorIndex()];

            for (int i = 0; i < _targetMaterials.Count; i++)
            {
                var material = _targetMaterials[i];

                material.SetFloat(Const.DIRT_POWER_PROPERTY_NAME, _entity.GetDirt() / MAX_DIRT);


                if (material.HasProperty(Const.TANK_ALBEDO_COLOR_PROPERTY_NAME))
                {
                    material.SetColor(Const.TANK_ALBEDO_COLOR_PROPERTY_NAME, colorInfo.AlbedoColor);
                }

                if (material.HasProperty(Const.TANK_ALBEDO_COLOR_DARK_PROPERTY_NAME))
                {
                    material.SetColor(Const.TANK_ALBEDO_COLOR_DARK_PROPERTY_NAME, colorInfo.AlbedoColorDark);
                }

                if (material.HasProperty(Const.TANK_CAMO_HUE_PROPERTY_NAME))
                {
                    material.SetFloat(Const.TANK_CAMO_HUE_PROPERTY_NAME, colorInfo.CamoHue);
                }

                if (material.HasProperty(Const.TANK_CAMO_SATURATION_PROPERTY_NAME))
                {
                    material.SetFloat(Const.TANK_CAMO_SATURATION_PROPERTY_NAME, colorInfo.CamoSaturation);
                }

                if (material.HasProperty(Const.TANK_CAMO_VALUE_DARK_PROPERTY_NAME))
                {
                    material.SetFloat(Const.TANK_CAMO_VALUE_DARK_PROPERTY_NAME, colorInfo.CamoValue);
                }

                if (material.HasProperty(Const.TANK_BROKEN_COLOR_PROPERTY_NAME))
                {
                    material.SetColor(Const.TANK_BROKEN_COLOR_PROPERTY_NAME,
                        colorInfo.BrokenColor);
                }
            }
        }
    }
}
