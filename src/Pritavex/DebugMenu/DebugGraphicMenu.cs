/*
 * A runtime debug menu that switches post-processing effects on the volume tagged
 * "PostProcessingVolume" and picks the camera's anti-aliasing mode. Open finds the profile and the
 * camera's PostProcessLayer, hides every config panel, caches each effect's settings, labels each
 * Enabled row, and removes rows for effects the profile lacks before putting the menu cursor on
 * the first remaining row. After that, UI callbacks drive the menu: focusing an effect row shows
 * its panel, deciding on it moves the cursor into that panel, and the Enabled handlers flip an
 * effect's enabled override and rewrite its label. The handlers use the settings and layer cached
 * by Open, so Open must run first.
 */
using Pritavex.Core;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
    /// <summary>
    /// The menu's visible content is the first child of this object. Each config panel is a direct
    /// child of that root and has the same name as its row in the effect list. That shared name is
    /// how OnFocusEffect and InitializeElement connect the two.
    /// </summary>
    public class DebugGraphicMenu : Singleton<DebugGraphicMenu>
    {
        /// <summary>
        /// Each child of this list is an effect row with a MenuCursorTarget and a child named
        /// "Image" whose color marks selection. Up and Down links between rows define cursor
        /// navigation.
        /// </summary>
        [SerializeField] private FollowSelectedNode _effectList;
        /// <summary>
        /// Each config list sits two levels below its panel, so transform.parent.parent is the
        /// panel that Open hides. Its first child is the row showing the effect's Enabled state.
        /// </summary>
        [SerializeField] private FollowSelectedNode _ambientOcclusionConfigList;
        [SerializeField] private FollowSelectedNode _autoExposureConfigList;
        [SerializeField] private FollowSelectedNode _bloomConfigList;
        [SerializeField] private FollowSelectedNode _colorGradingConfigList;
        [SerializeField] private FollowSelectedNode _depthOfFieldConfigList;
        [SerializeField] private FollowSelectedNode _motionBlurConfigList;
        /// <summary>
        /// Children must be ordered to match the PostProcessLayer.Antialiasing enum values, because
        /// sibling index and enum value are cast into each other.
        /// </summary>
        [SerializeField] private FollowSelectedNode _antialiasingConfigList;
        [SerializeField] private FollowSelectedNode _screenSpaceReflectionsConfigList;
        [SerializeField] private MenuCursorTarget _prefabItem;

        /// <summary>
        /// The effect row whose config panel is shown now. It is null until the first focus.
        /// </summary>
        private MenuCursorTarget _currentEffect;

        private PostProcessProfile _profile;
        private PostProcessLayer _layer;

        private AmbientOcclusion _ambientOcclusion;
        private AutoExposure _autoExposure;
        private Bloom _bloom;
        private ColorGrading _colorGrading;
        private DepthOfField _depthOfField;
        private MotionBlur _motionBlur;
        private ScreenSpaceReflections _screenSpaceReflections;

        /// <summary>
        /// Transparent black means the highlight color has not been captured yet. Both Open and
        /// Close test for that value.
        /// </summary>
        private Color _baseColor;

        public void Open()
        {
            if (_baseColor == new Color(0, 0, 0, 0))
            {
                // The color is read once, from the first effect row's Image, so later Opens keep
                // the unselected color even if a row is highlighted at that moment.
                _baseColor = _effectList.transform.GetChild(0).Find("Image").GetComponent<Image>().color;
            }

            // With no tagged volume, or no PostProcessVolume on it, Open returns before showing
            // the menu and leaves the earlier cached settings in place.
            GameObject volumeObject = GameObject.FindWithTag("PostProcessingVolume");
            if (volumeObject == null)
            {
                return;
            }

            PostProcessVolume volume = volumeObject.GetComponent<PostProcessVolume>();
            if (volume == null)
            {
                return;
            }

            _profile = volume.profile;
            _layer = Singleton<CamController>.Instance.Camera.gameObject.GetComponent<PostProcessLayer>();

            transform.GetChild(0).gameObject.SetActive(true);

            // All panels start hidden. OnFocusEffect reveals one when its row gets focus.
            _ambientOcclusionConfigList.transform.parent.parent.gameObject.SetActive(false);
            _autoExposureConfigList.transform.parent.parent.gameObject.SetActive(false);
            _bloomConfigList.transform.parent.parent.gameObject.SetActive(false);
            _colorGradingConfigList.transform.parent.parent.gameObject.SetActive(false);
            _depthOfFieldConfigList.transform.parent.parent.gameObject.SetActive(false);
            _motionBlurConfigList.transform.parent.parent.gameObject.SetActive(false);
            _antialiasingConfigList.transform.parent.parent.gameObject.SetActive(false);
            _screenSpaceReflectionsConfigList.transform.parent.parent.gameObject.SetActive(false);
            
            // GetSetting yields null for an effect the profile does not contain. InitializeElement
            // handles that case by removing the effect's row.
            _ambientOcclusion = _profile.GetSetting<AmbientOcclusion>();
            _autoExposure = _profile.GetSetting<AutoExposure>();
            _bloom = _profile.GetSetting<Bloom>();
            _colorGrading = _profile.GetSetting<ColorGrading>();
            _depthOfField = _profile.GetSetting<DepthOfField>();
            _motionBlur = _profile.GetSetting<MotionBlur>();
            _screenSpaceReflections = _profile.GetSetting<ScreenSpaceReflections>();

            InitializeElement(_ambientOcclusion, _ambientOcclusionConfigList.transform.GetChild(0));
            InitializeElement(_autoExposure, _autoExposureConfigList.transform.GetChild(0));
            InitializeElement(_bloom, _bloomConfigList.transform.GetChild(0));
            InitializeElement(_colorGrading, _colorGradingConfigList.transform.GetChild(0));
            InitializeElement(_depthOfField, _depthOfFieldConfigList.transform.GetChild(0));
            InitializeElement(_motionBlur, _motionBlurConfigList.transform.GetChild(0));
            InitializeElement(_screenSpaceReflections, _screenSpaceReflectionsConfigList.transform.GetChild(0));

            RefreshAntiAliasingMode();

            // This runs after any row removals, so child 0 is the first row that is still present.
            Singleton<MenuCursor>.Instance.ResetCurrent(_effectList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        public void Close()
        {
            // The cursor may be inside a config list while the effect row stays highlighted, so
            // both are reset to the captured color.
            if (_baseColor != new Color(0, 0, 0, 0) && _currentEffect != null)
            {
                Singleton<MenuCursor>.Instance.Current.transform.Find("Image").GetComponent<Image>().color =_baseColor;
                _currentEffect.transform.Find("Image").GetComponent<Image>().color =_baseColor;
            }
            
            transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// For a present effect, this writes the Enabled label. For a null effect, it removes the
        /// matching row from the effect list and re-links cursor navigation.
        /// </summary>
        private void InitializeElement(PostProcessEffectSettings effect, Transform configList)
        {
            if (effect == null)
            {
                foreach (Transform child in _effectList.transform)
                {
                    // configList is the first child of a config list, so three parents up is the
                    // panel, whose name matches the effect row.
                    if (child.gameObject.name == configList.parent.parent.parent.gameObject.name)
                    {
                        MenuCursorTarget removed = child.GetComponent<MenuCursorTarget>();
                        // Any row that pointed at the removed one now points past it. For rows A,
                        // B and C with B removed, A.Down becomes C and C.Up becomes A.
                        foreach (Transform other in _effectList.transform)
                        {
                            MenuCursorTarget target = other.GetComponent<MenuCursorTarget>();
                            if (target.Up == removed)
                            {
                                target.Up = removed.Up;
                            }

                            if (target.Down == removed)
                            {
                                target.Down = removed.Down;
                            }
                        }

                        // DestroyImmediate takes the child out of the hierarchy at once, so the
                        // childCount and GetChild calls below no longer see it.
                        DestroyImmediate(child.gameObject);
                    }
                }

                // Rebuilds the Up/Down chain as a straight list in sibling order. The first row's
                // Up and the last row's Down are left as they were.
                for (int i = 0; i < _effectList.transform.childCount; ++i)
                {
                    if (i > 0)
                    {
                        _effectList.transform.GetChild(i).GetComponent<MenuCursorTarget>().Up =
                            _effectList.transform.GetChild(i - 1).GetComponent<MenuCursorTarget>();
                    }

                    if (i < _effectList.transform.childCount - 1)
                    {
                        _effectList.transform.GetChild(i).GetComponent<MenuCursorTarget>().Down =
                            _effectList.transform.GetChild(i + 1).GetComponent<MenuCursorTarget>();
                    }
                }
                
                return;
            }
            
            Text text = configList.Find("Text").GetComponent<Text>();
            // The label shows the profile's current enabled value, whether or not it has been
            // overridden.
            if (effect.enabled.value)
            {
                text.text = "Enabled: true";
            }
            else
            {
                text.text = "Enabled: false";
            }
        }

        /// <summary>
        /// Resets every mode label to white, then marks the layer's active mode red. For example,
        /// an enum value of 2 marks the third child.
        /// </summary>
        private void RefreshAntiAliasingMode()
        {
            foreach (Transform child in _antialiasingConfigList.transform)
            {
                child.Find("Text").GetComponent<Text>().color = Color.white;
            }

            _antialiasingConfigList.transform
                .GetChild((int)_layer.antialiasingMode).Find("Text").GetComponent<Text>().color = Color.red;
        }

        public void OnCancelCommon()
        {
            // Returns the cursor to where it was before the last MoveInto.
            Singleton<MenuCursor>.Instance.MoveBack();
        }

        public void OnFocusEffect(MenuCursorTarget cursor)
        {
            // The previous panel is found by the row's name under the menu root and hidden, so
            // only one panel shows at a time.
            if (_currentEffect != null)
            {
                transform.GetChild(0).Find(_currentEffect.gameObject.name).gameObject.SetActive(false);
            }

            _currentEffect = cursor;

            transform.GetChild(0).Find(_currentEffect.gameObject.name).gameObject.SetActive(true);
        }

        public void OnDecideEffect(Transform list)
        {
            // Enters the chosen config list at its first row.
            Singleton<MenuCursor>.Instance.MoveInto(list.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        /// <summary>
        /// Override sets the parameter's override state along with the new value, so the profile's
        /// setting takes effect. The label is rewritten to match the new state.
        /// </summary>
        public void OnDecideAmbientOcclusion_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_ambientOcclusion.enabled.value)
            {
                _ambientOcclusion.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _ambientOcclusion.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        /// <summary>
        /// The same toggle as the ambient occlusion handler, applied to the cached auto exposure
        /// settings.
        /// </summary>
        public void OnDecideAutoExposure_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_autoExposure.enabled.value)
            {
                _autoExposure.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _autoExposure.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        public void OnDecideBloom_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_bloom.enabled.value)
            {
                _bloom.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _bloom.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        public void OnDecideColorGrading_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_colorGrading.enabled.value)
            {
                _colorGrading.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _colorGrading.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        public void OnDecideDepthOfField_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_depthOfField.enabled.value)
            {
                _depthOfField.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _depthOfField.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        public void OnDecideMotionBlur_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_motionBlur.enabled.value)
            {
                _motionBlur.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _motionBlur.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        /// <summary>
        /// It uses the settings cached by Open, so it reads the profile that was active at the last
        /// Open.
        /// </summary>
        public void OnDecideScreenSpaceReflections_Enabled(Transform enabled)
        {
            Text txt = enabled.Find("Text").GetComponent<Text>();
            
            if (!_screenSpaceReflections.enabled.value)
            {
                _screenSpaceReflections.enabled.Override(true);
                txt.text = "Enabled: true";
            }
            else
            {
                _screenSpaceReflections.enabled.Override(false);
                txt.text = "Enabled: false";
            }
        }

        public void OnDecideAntiAliasing_Mode(MenuCursorTarget cursor)
        {
            // The row's sibling index becomes the enum value, so the row order in the list decides
            // which mode each row selects.
            _layer.antialiasingMode = (PostProcessLayer.Antialiasing)cursor.transform.GetSiblingIndex();
            
            // Moves the red highlight to the row just chosen.
            RefreshAntiAliasingMode();
        }
    }
}
