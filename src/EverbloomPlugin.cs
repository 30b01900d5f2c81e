/*
 * Draws optional screen-space weather and colour effects over a Unity game through IMGUI, and
 * provides an in-game settings window for them; everything lives in one plugin class. Awake binds
 * every setting, builds the procedural textures and seeds the particle arrays. Each frame, Update
 * handles hotkeys, resizes particle arrays whose configured count changed, tracks the main camera
 * and the pixel-distortion component on it, and advances the enabled particles. OnGUI then paints
 * the enabled overlays once per Repaint in a fixed back-to-front order, followed by the settings
 * window. Config entries are read live each frame, and effects only run while both the saved
 * Enabled flag and the runtime `_manualEnabled` copy are true.
 */
using BepInEx;
using BepInEx.Configuration;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Everbloom
{
    /// <summary>
    /// BepInEx reads these three constants to register the plugin; the version string also appears
    /// in the startup log line and in the settings window header.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class EverbloomPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "org.belvotor.eternalfrost";
        public const string PluginName = "Everbloom";
        public const string PluginVersion = "1.1.4";

        /// <summary>
        /// Persisted master switch. It is always written together with `_manualEnabled`, and
        /// nothing is drawn or animated unless both are true.
        /// </summary>
        private ConfigEntry<bool> _enabled;
        /// <summary>
        /// Snow particle count, kept to 0–300 by its range. Update compares it with `_snow.Length`
        /// every frame and rebuilds the array when they differ.
        /// </summary>
        private ConfigEntry<int> _snowflakeCount;
        private ConfigEntry<bool> _sandstormEnabled;
        private ConfigEntry<int> _sandParticleCount;
        private ConfigEntry<float> _sandWindSpeed;
        private ConfigEntry<float> _sandGrainSize;
        private ConfigEntry<float> _sandOpacity;
        /// <summary>
        /// Alpha of the cold filter overlay. It is bound under the general "Effects" section, while
        /// the cold filter's on/off flag lives in its own winter section.
        /// </summary>
        private ConfigEntry<float> _blueTint;
        private ConfigEntry<bool> _coldFilterEnabled;
        private ConfigEntry<bool> _snowEnabled;
        private ConfigEntry<bool> _warmGlowEnabled;
        private ConfigEntry<bool> _yellowFilterEnabled;
        private ConfigEntry<float> _yellowFilterStrength;
        private ConfigEntry<bool> _redFilterEnabled;
        private ConfigEntry<float> _redFilterStrength;
        private ConfigEntry<bool> _vignetteEnabled;
        private ConfigEntry<float> _vignetteStrength;
        private ConfigEntry<float> _vignetteRadius;
        /// <summary>
        /// Index into the four vignette edge colours. DrawVignette and DrawVignetteColorSelector
        /// both use the order 0 dark, 1 red, 2 yellow, 3 sand.
        /// </summary>
        private ConfigEntry<int> _vignetteColor;
        private ConfigEntry<bool> _underwaterBlueFilterEnabled;
        private ConfigEntry<float> _underwaterBlueFilterStrength;
        private ConfigEntry<bool> _underwaterVignetteEnabled;
        private ConfigEntry<float> _underwaterVignetteStrength;
        private ConfigEntry<float> _underwaterVignetteRadius;
        private ConfigEntry<bool> _underwaterEffectEnabled;
        private ConfigEntry<float> _underwaterEffectStrength;
        private ConfigEntry<float> _underwaterEffectSpeed;
        private ConfigEntry<int> _underwaterBubbleCount;
        private ConfigEntry<float> _underwaterBubbleBlur;
        private ConfigEntry<bool> _underwaterPlayerLightEnabled;
        private ConfigEntry<float> _underwaterPlayerLightStrength;
        private ConfigEntry<float> _underwaterPlayerLightRadius;
        private ConfigEntry<bool> _sakuraFilterEnabled;
        private ConfigEntry<float> _sakuraFilterStrength;
        private ConfigEntry<bool> _sakuraPetalsEnabled;
        private ConfigEntry<int> _sakuraPetalCount;
        private ConfigEntry<float> _sakuraPetalSpeed;
        private ConfigEntry<float> _sakuraPetalSize;
        private ConfigEntry<float> _sakuraPetalOpacity;
        private ConfigEntry<bool> _sakuraVignetteEnabled;
        private ConfigEntry<float> _sakuraVignetteStrength;
        private ConfigEntry<float> _sakuraVignetteRadius;
        private ConfigEntry<bool> _sakuraFirefliesEnabled;
        private ConfigEntry<int> _sakuraFireflyCount;
        private ConfigEntry<float> _sakuraFireflyBrightness;
        private ConfigEntry<float> _sakuraFireflySpeed;
        private ConfigEntry<bool> _heatHazeEnabled;
        private ConfigEntry<float> _heatHazeStrength;
        private ConfigEntry<float> _heatHazeSpeed;
        private ConfigEntry<float> _heatHazeArea;
        private ConfigEntry<bool> _opticalDistortionEnabled;
        private ConfigEntry<float> _opticalDistortionStrength;
        private ConfigEntry<float> _opticalDistortionSpeed;
        private ConfigEntry<float> _opticalDistortionWaveSize;
        private ConfigEntry<float> _opticalDistortionArea;
        /// <summary>
        /// Internal resolution scale for the camera distortion pass. It is forwarded unchanged to
        /// ScreenSpaceOpticalDistortion.SetParameters along with the other distortion settings.
        /// </summary>
        private ConfigEntry<float> _opticalDistortionQuality;
        /// <summary>
        /// Brightness and radius of the player glow are bound under a "Warm Glow" section, separate
        /// from the winter section that holds the glow's enable flag.
        /// </summary>
        private ConfigEntry<float> _warmGlowStrength;
        private ConfigEntry<float> _warmGlowRadius;
        /// <summary>
        /// Both shortcuts are compared only by MainKey when conflicts are resolved in Awake and
        /// HandleHotkeyCapture, so modifier keys do not make two bindings distinct.
        /// </summary>
        private ConfigEntry<KeyboardShortcut> _toggleKey;
        private ConfigEntry<KeyboardShortcut> _menuKey;
        /// <summary>
        /// A 1x1 white texture stretched over the whole screen and tinted through GUI.color. All
        /// full-screen colour filters use it.
        /// </summary>
        private Texture2D _white;
        private Texture2D _snowDot;
        private Texture2D _sandStreak;
        private Texture2D _warmGlow;
        /// <summary>
        /// The three vignette textures are white alpha masks that get rebuilt whenever their inner
        /// radius setting moves. They stay CPU-readable so they can be rewritten.
        /// </summary>
        private Texture2D _vignetteTexture;
        private Texture2D _underwaterVignetteTexture;
        private Texture2D _underwaterPlayerLight;
        private Texture2D _bubbleTexture;
        private Texture2D _bubbleBlurTexture;
        private Texture2D _sakuraPetalTexture;
        private Texture2D _sakuraGlowTexture;
        private Texture2D _sakuraVignetteTexture;
        private Texture2D _heatHazeTexture;
        private Texture2D _uiPanelTexture;
        private Texture2D _uiHeaderTexture;
        private Texture2D _uiCardTexture;
        private Texture2D _uiToolbarTexture;
        private Texture2D _uiLineTexture;
        private Texture2D _uiTabIdleTexture;
        private Texture2D _uiWinterTabTexture;
        private Texture2D _uiSummerTabTexture;
        private Texture2D _uiUnderwaterTabTexture;
        private Texture2D _uiJapanTabTexture;
        private Texture2D _uiButtonTexture;
        private Texture2D _uiButtonHoverTexture;
        private Texture2D _uiButtonPressedTexture;
        private Texture2D _uiToggleOnTexture;
        private Texture2D _uiToggleHoverTexture;
        private Texture2D _uiToggleOffTexture;
        /// <summary>
        /// One rounded button texture per vignette colour, in the same index order as
        /// `_vignetteColor`. It is filled by EnsureUiStyles and freed one by one in
        /// DestroyTextures.
        /// </summary>
        private Texture2D[] _uiVignetteColorTextures = Array.Empty<Texture2D>();
        /// <summary>
        /// Highlighted button styles for the selected vignette colour, indexed like
        /// `_vignetteColor`. While it is empty, the selector falls back to the plain button style.
        /// </summary>
        private GUIStyle[] _vignetteColorStyles = Array.Empty<GUIStyle>();
        private Texture2D _uiSliderTrackTexture;
        private Texture2D _uiSliderThumbTexture;
        /// <summary>
        /// Besides styling the window, a non-null `_windowStyle` tells EnsureUiStyles that every UI
        /// texture and style has already been built. DestroyTextures nulls it so the set can be
        /// rebuilt.
        /// </summary>
        private GUIStyle _windowStyle;
        private GUIStyle _headerStyle;
        private GUIStyle _toolbarStyle;
        private GUIStyle _cardStyle;
        private GUIStyle _titleStyle;
        private GUIStyle _eyebrowStyle;
        private GUIStyle _logoStyle;
        private GUIStyle _badgeStyle;
        private GUIStyle _statusOnStyle;
        private GUIStyle _statusOffStyle;
        private GUIStyle _cardTitleStyle;
        private GUIStyle _cardDescriptionStyle;
        private GUIStyle _toggleOnStyle;
        private GUIStyle _toggleOffStyle;
        private GUIStyle _sliderStyle;
        private GUIStyle _sliderThumbStyle;
        private GUIStyle _sectionStyle;
        private GUIStyle _sectionNumberStyle;
        private GUIStyle _bodyStyle;
        private GUIStyle _mutedStyle;
        private GUIStyle _valueStyle;
        private GUIStyle _buttonStyle;
        private GUIStyle _smallButtonStyle;
        private GUIStyle _masterButtonStyle;
        private GUIStyle _footerStyle;
        private GUIStyle _lineStyle;
        private GUIStyle _tabStyle;
        private GUIStyle _winterTabActiveStyle;
        private GUIStyle _summerTabActiveStyle;
        private GUIStyle _underwaterTabActiveStyle;
        private GUIStyle _japanTabActiveStyle;
        /// <summary>
        /// Selects which season's sections the window lists. It also selects the accent colours
        /// that section headings and enabled toggles use.
        /// </summary>
        private SeasonTab _activeTab = SeasonTab.Winter;
        private bool _menuOpen;
        /// <summary>
        /// While either capture flag is set, Update ignores both shortcuts and HandleHotkeyCapture
        /// binds the next non-modifier key. Only one flag is ever set at a time.
        /// </summary>
        private bool _waitingForMenuKey;
        private bool _waitingForToggleKey;
        private bool _showHotkeys;
        private Vector2 _menuScroll;
        /// <summary>
        /// Window rectangle in screen pixels. It keeps the user's dragged position between frames
        /// and is recentred only when the screen resolution changes.
        /// </summary>
        private Rect _menuRect;
        /// <summary>
        /// Screen size at the moment `_menuRect` was last centred, used to detect a resolution
        /// change.
        /// </summary>
        private int _menuScreenWidth;
        private int _menuScreenHeight;
        /// <summary>
        /// Particle positions are stored as fractions of screen width and height, with y growing
        /// downward as in GUI space. Values slightly outside 0..1 mean the particle is just off
        /// screen.
        /// </summary>
        private SnowParticle[] _snow = Array.Empty<SnowParticle>();
        private SandParticle[] _sand = Array.Empty<SandParticle>();
        private BubbleParticle[] _bubbles = Array.Empty<BubbleParticle>();
        private SakuraPetalParticle[] _sakuraPetals = Array.Empty<SakuraPetalParticle>();
        private SakuraFireflyParticle[] _sakuraFireflies = Array.Empty<SakuraFireflyParticle>();
        /// <summary>
        /// Runtime on/off state. It starts from the saved Enabled value, and the hotkey and the
        /// master button always change it together with `_enabled`.
        /// </summary>
        private bool _manualEnabled = true;
        /// <summary>
        /// Cached player transform, found through reflection or the Player tag. It is looked up
        /// again at least every 0.75 s of unscaled time.
        /// </summary>
        private Transform _playerTransform;
        private float _nextPlayerLookupTime;
        /// <summary>
        /// Player position in GUI pixels (origin top-left). It is valid only while
        /// `_hasPlayerScreenPosition` is true.
        /// </summary>
        private Vector2 _playerScreenPosition;
        private bool _hasPlayerScreenPosition;
        private Camera _mainCamera;
        /// <summary>
        /// The camera that the current distortion component belongs to. When `Camera.main` changes,
        /// the mismatch tells SyncOpticalDistortionRenderer to let go of the old component.
        /// </summary>
        private Camera _distortionCamera;
        private ScreenSpaceOpticalDistortion _opticalDistortionRenderer;
        /// <summary>
        /// True only when this plugin added the distortion component itself. An owned component is
        /// destroyed on release; a component found already on the camera is merely disabled.
        /// </summary>
        private bool _ownsOpticalDistortionRenderer;
        private float _nextMainCameraLookupTime;

        private void Awake()
        {
            // With auto-save off, setting Value only changes memory, so dragging a slider does not
            // write the file every frame. The file is written explicitly when the menu closes, on
            // the toggle hotkey, the master button, hotkey capture, and at the end of Awake and in
            // OnDestroy.
            Config.SaveOnConfigSet = false;

            _enabled = Config.Bind(
                "General",
                "Enabled",
                false,
                "Enable all visual effects, including snowfall and sandstorm.");

            // AcceptableValueRange makes BepInEx clamp both loaded and assigned values. Each range
            // here matches the clamp in the related Rebuild or Draw method and the bounds of its
            // menu slider.
            _snowflakeCount = Config.Bind(
                "Effects",
                "SnowflakeCount",
                95,
                new ConfigDescription(
                    "Number of visible snow and ice particles.",
                    new AcceptableValueRange<int>(0, 300)));

            _sandstormEnabled = Config.Bind(
                "Summer / Sandstorm",
                "Enabled",
                false,
                "Enable a screen-wide animated sandstorm.");

            _sandParticleCount = Config.Bind(
                "Summer / Sandstorm",
                "ParticleCount",
                240,
                new ConfigDescription(
                    "Number of visible sand and dust streaks.",
                    new AcceptableValueRange<int>(0, 600)));

            _sandWindSpeed = Config.Bind(
                "Summer / Sandstorm",
                "WindSpeed",
                1.7f,
                new ConfigDescription(
                    "Horizontal speed of the blowing sand.",
                    new AcceptableValueRange<float>(0.2f, 4f)));

            _sandGrainSize = Config.Bind(
                "Summer / Sandstorm",
                "GrainSize",
                1.0f,
                new ConfigDescription(
                    "Visual size of the sand streaks.",
                    new AcceptableValueRange<float>(0.5f, 2.5f)));

            _sandOpacity = Config.Bind(
                "Summer / Sandstorm",
                "Opacity",
                0.72f,
                new ConfigDescription(
                    "Opacity of the wind-blown sand and dust.",
                    new AcceptableValueRange<float>(0.05f, 1f)));

            _blueTint = Config.Bind(
                "Effects",
                "BlueTint",
                0.18f,
                new ConfigDescription(
                    "Strength of the cold blue screen tint.",
                    new AcceptableValueRange<float>(0f, 0.5f)));

            _coldFilterEnabled = Config.Bind(
                "Winter / Cold Filter",
                "Enabled",
                false,
                "Enable the cold blue screen filter.");

            _snowEnabled = Config.Bind(
                "Winter / Snowfall",
                "Enabled",
                false,
                "Enable falling snow particles.");

            _warmGlowEnabled = Config.Bind(
                "Winter / Warm Glow",
                "Enabled",
                false,
                "Enable the warm light around the player.");

            _yellowFilterEnabled = Config.Bind(
                "Summer / Yellow Filter",
                "Enabled",
                false,
                "Enable a soft golden-yellow summer color filter.");

            _yellowFilterStrength = Config.Bind(
                "Summer / Yellow Filter",
                "Strength",
                0.16f,
                new ConfigDescription(
                    "Strength of the yellow tint.",
                    new AcceptableValueRange<float>(0f, 0.5f)));

            _redFilterEnabled = Config.Bind(
                "Summer / Red Filter",
                "Enabled",
                false,
                "Enable a warm red summer color filter.");

            _redFilterStrength = Config.Bind(
                "Summer / Red Filter",
                "Strength",
                0.10f,
                new ConfigDescription(
                    "Strength of the red tint.",
                    new AcceptableValueRange<float>(0f, 0.4f)));

            _vignetteEnabled = Config.Bind(
                "Summer / Vignette",
                "Enabled",
                false,
                "Darken the outer edges of the screen with a soft vignette.");

            _vignetteStrength = Config.Bind(
                "Summer / Vignette",
                "Strength",
                0.42f,
                new ConfigDescription(
                    "Darkness of the vignette at the screen edges.",
                    new AcceptableValueRange<float>(0f, 1f)));

            _vignetteRadius = Config.Bind(
                "Summer / Vignette",
                "InnerRadius",
                0.48f,
                new ConfigDescription(
                    "How far the clear center extends before the vignette fades in.",
                    new AcceptableValueRange<float>(0.35f, 0.88f)));

            // Stored as an integer index instead of an enum. Its range keeps it at 0–3, and any
            // other value would draw the dark default colour.
            _vignetteColor = Config.Bind(
                "Summer / Vignette",
                "Color",
                0,
                new ConfigDescription(
                    "Vignette edge color: 0 = dark, 1 = red, 2 = yellow, 3 = sand.",
                    new AcceptableValueRange<int>(0, 3)));

            // The underwater entries follow the same pattern of an enable flag plus ranged values,
            // each clamped again where it is drawn.
            _underwaterBlueFilterEnabled = Config.Bind("Underwater / Blue Filter", "Enabled", false, "Enable the cool blue underwater color grade.");
            _underwaterBlueFilterStrength = Config.Bind("Underwater / Blue Filter", "Strength", 0.28f, new ConfigDescription("Intensity of the underwater blue tint.", new AcceptableValueRange<float>(0f, 0.65f)));
            _underwaterVignetteEnabled = Config.Bind("Underwater / Black Vignette", "Enabled", false, "Darken the screen edges with a separate black underwater vignette.");
            _underwaterVignetteStrength = Config.Bind("Underwater / Black Vignette", "Strength", 0.48f, new ConfigDescription("Darkness of the underwater vignette.", new AcceptableValueRange<float>(0f, 1f)));
            _underwaterVignetteRadius = Config.Bind("Underwater / Black Vignette", "InnerRadius", 0.48f, new ConfigDescription("Size of the clear center before the black edges fade in.", new AcceptableValueRange<float>(0.35f, 0.88f)));
            _underwaterEffectEnabled = Config.Bind("Underwater / Water Effect", "Enabled", false, "Enable rising underwater bubbles.");
            _underwaterEffectStrength = Config.Bind("Underwater / Water Effect", "Strength", 0.62f, new ConfigDescription("Visibility of rising underwater bubbles.", new AcceptableValueRange<float>(0f, 1f)));
            _underwaterEffectSpeed = Config.Bind("Underwater / Water Effect", "Speed", 0.65f, new ConfigDescription("Movement speed of rising underwater bubbles.", new AcceptableValueRange<float>(0.1f, 2.5f)));
            _underwaterBubbleCount = Config.Bind("Underwater / Water Effect", "BubbleCount", 28, new ConfigDescription("Number of rising underwater bubbles.", new AcceptableValueRange<int>(0, 100)));
            // Cross-fade weight between the crisp and the pre-blurred bubble textures in
            // DrawUnderwaterEffect. At 0 only crisp rings are drawn, at 1 only blurred ones.
            _underwaterBubbleBlur = Config.Bind("Underwater / Water Effect", "BubbleBlur", 0f, new ConfigDescription("Softens the bubble rings. 0 = crisp bubbles; 1 = fully softened bubbles.", new AcceptableValueRange<float>(0f, 1f)));
            _underwaterPlayerLightEnabled = Config.Bind(
                "Underwater / White Player Light",
                "Enabled",
                false,
                "Enable a soft white light centered on the player's position.");
            _underwaterPlayerLightStrength = Config.Bind(
                "Underwater / White Player Light",
                "Brightness",
                0.95f,
                new ConfigDescription(
                    "Brightness of the white player light.",
                    new AcceptableValueRange<float>(0f, 1.5f)));
            _underwaterPlayerLightRadius = Config.Bind(
                "Underwater / White Player Light",
                "Radius",
                0.20f,
                new ConfigDescription(
                    "Radius of the white light as a fraction of the shorter screen dimension.",
                    new AcceptableValueRange<float>(0.06f, 0.5f)));

            _sakuraFilterEnabled = Config.Bind(
                "Japan / Pink Filter",
                "Enabled",
                false,
                "Enable a soft sakura-pink color overlay.");

            _sakuraFilterStrength = Config.Bind(
                "Japan / Pink Filter",
                "Strength",
                0.14f,
                new ConfigDescription(
                    "Intensity of the soft pink color grade.",
                    new AcceptableValueRange<float>(0f, 0.45f)));

            _sakuraPetalsEnabled = Config.Bind(
                "Japan / Sakura Petals",
                "Enabled",
                false,
                "Enable drifting cherry blossom petals.");

            _sakuraPetalCount = Config.Bind(
                "Japan / Sakura Petals",
                "Count",
                85,
                new ConfigDescription(
                    "Number of visible cherry blossom petals.",
                    new AcceptableValueRange<int>(0, 260)));

            _sakuraPetalSpeed = Config.Bind(
                "Japan / Sakura Petals",
                "Speed",
                0.85f,
                new ConfigDescription(
                    "Falling and drifting speed of sakura petals.",
                    new AcceptableValueRange<float>(0.1f, 2.5f)));

            _sakuraPetalSize = Config.Bind(
                "Japan / Sakura Petals",
                "Size",
                1.0f,
                new ConfigDescription(
                    "Scale of the cherry blossom petals.",
                    new AcceptableValueRange<float>(0.5f, 2.2f)));

            _sakuraPetalOpacity = Config.Bind(
                "Japan / Sakura Petals",
                "Opacity",
                0.82f,
                new ConfigDescription(
                    "Visibility of the falling petals.",
                    new AcceptableValueRange<float>(0.05f, 1f)));

            _sakuraVignetteEnabled = Config.Bind(
                "Japan / Pink Vignette",
                "Enabled",
                false,
                "Enable a soft plum-pink vignette around the screen edges.");

            _sakuraVignetteStrength = Config.Bind(
                "Japan / Pink Vignette",
                "Strength",
                0.34f,
                new ConfigDescription(
                    "Strength of the pink vignette at the edges.",
                    new AcceptableValueRange<float>(0f, 1f)));

            _sakuraVignetteRadius = Config.Bind(
                "Japan / Pink Vignette",
                "InnerRadius",
                0.52f,
                new ConfigDescription(
                    "Size of the clear center before the vignette fades in.",
                    new AcceptableValueRange<float>(0.35f, 0.88f)));

            _sakuraFirefliesEnabled = Config.Bind(
                "Japan / Hotaru Fireflies",
                "Enabled",
                false,
                "Enable softly glowing fireflies drifting among the sakura petals.");

            _sakuraFireflyCount = Config.Bind(
                "Japan / Hotaru Fireflies",
                "Count",
                14,
                new ConfigDescription(
                    "Number of floating fireflies.",
                    new AcceptableValueRange<int>(0, 48)));

            _sakuraFireflyBrightness = Config.Bind(
                "Japan / Hotaru Fireflies",
                "Brightness",
                0.70f,
                new ConfigDescription(
                    "Brightness of the warm pink-gold firefly glow.",
                    new AcceptableValueRange<float>(0f, 1.5f)));

            _sakuraFireflySpeed = Config.Bind(
                "Japan / Hotaru Fireflies",
                "Speed",
                0.65f,
                new ConfigDescription(
                    "Drifting speed of the fireflies.",
                    new AcceptableValueRange<float>(0.1f, 2.5f)));

            _heatHazeEnabled = Config.Bind(
                "Summer / Heat Haze",
                "Enabled",
                false,
                "Enable an animated mirage-like heat haze overlay.");

            _heatHazeStrength = Config.Bind(
                "Summer / Heat Haze",
                "Strength",
                0.45f,
                new ConfigDescription(
                    "Intensity of the animated heat shimmer.",
                    new AcceptableValueRange<float>(0f, 1f)));

            _heatHazeSpeed = Config.Bind(
                "Summer / Heat Haze",
                "Speed",
                1.00f,
                new ConfigDescription(
                    "Animation speed of the heat shimmer.",
                    new AcceptableValueRange<float>(0.1f, 3f)));

            _heatHazeArea = Config.Bind(
                "Summer / Heat Haze",
                "ScreenCoverage",
                0.55f,
                new ConfigDescription(
                    "Fraction of the screen covered by the heat haze, starting from the bottom.",
                    new AcceptableValueRange<float>(0.2f, 1f)));

            // This flag controls a real camera component instead of an IMGUI overlay.
            // SyncOpticalDistortionRenderer enables the component only while the master switches
            // are on and the strength is above 0.001.
            _opticalDistortionEnabled = Config.Bind(
                "Summer / Optical Distortion",
                "Enabled",
                false,
                "Enable real screen-space pixel displacement on the main camera.");

            _opticalDistortionStrength = Config.Bind(
                "Summer / Optical Distortion",
                "Strength",
                0.45f,
                new ConfigDescription(
                    "Maximum intensity of the image displacement.",
                    new AcceptableValueRange<float>(0f, 1f)));

            _opticalDistortionSpeed = Config.Bind(
                "Summer / Optical Distortion",
                "Speed",
                1.00f,
                new ConfigDescription(
                    "Animation speed of the optical waves.",
                    new AcceptableValueRange<float>(0.1f, 3f)));

            _opticalDistortionWaveSize = Config.Bind(
                "Summer / Optical Distortion",
                "WaveSize",
                1.00f,
                new ConfigDescription(
                    "Wavelength scale. Higher values create broader, slower bends.",
                    new AcceptableValueRange<float>(0.5f, 3f)));

            _opticalDistortionArea = Config.Bind(
                "Summer / Optical Distortion",
                "ScreenCoverage",
                0.55f,
                new ConfigDescription(
                    "Fraction of the screen affected, measured upward from the bottom.",
                    new AcceptableValueRange<float>(0.2f, 1f)));

            _opticalDistortionQuality = Config.Bind(
                "Summer / Optical Distortion",
                "ProcessingScale",
                0.4f,
                new ConfigDescription(
                    "Internal processing resolution. Lower values improve performance but make the effect softer.",
                    new AcceptableValueRange<float>(0.25f, 0.75f)));

            _warmGlowStrength = Config.Bind(
                "Warm Glow",
                "Brightness",
                0.9f,
                new ConfigDescription(
                    "Brightness of the circular warm light around the player. Set to 0 to disable it.",
                    new AcceptableValueRange<float>(0f, 1.5f)));

            _warmGlowRadius = Config.Bind(
                "Warm Glow",
                "Radius",
                0.24f,
                new ConfigDescription(
                    "Glow radius as a fraction of the shorter screen dimension.",
                    new AcceptableValueRange<float>(0.08f, 0.7f)));

            _menuKey = Config.Bind(
                "General",
                "MenuKey",
                new KeyboardShortcut(KeyCode.F8),
                "Keyboard shortcut used to open the in-game settings menu.");

            _toggleKey = Config.Bind(
                "General",
                "ToggleKey",
                new KeyboardShortcut(KeyCode.F9),
                "Keyboard shortcut used to enable or disable all mod effects. Supports modifier keys.");

            // Two shortcuts on the same main key would clash, so the toggle key is moved. Worked
            // cases: both on F8 gives toggle F9, and both on F9 gives toggle F10. Because
            // modifiers are ignored here, Ctrl+F8 against F8 also counts as a clash.
            if (_toggleKey.Value.MainKey == _menuKey.Value.MainKey)
            {
                KeyCode fallback = _menuKey.Value.MainKey == KeyCode.F9 ? KeyCode.F10 : KeyCode.F9;
                _toggleKey.Value = new KeyboardShortcut(fallback);
            }

            // The runtime switch starts equal to the saved flag, so effects come back up in the
            // state they were saved in.
            _manualEnabled = _enabled.Value;
            // This must run after every Bind call, because the vignette builders inside
            // CreateTextures read their radius entries.
            CreateTextures();
            // Seeding the arrays here, with lengths equal to the configured counts, keeps Update's
            // count checks from rebuilding them again on the first frame.
            RebuildSnow();
            RebuildSand();
            RebuildBubbles();
            RebuildSakuraPetals();
            RebuildSakuraFireflies();
            // An early player lookup. It also schedules the next periodic lookup 0.75 s ahead.
            RefreshPlayerReference();
            // Writes the file once, so newly added entries and any toggle key moved by the
            // conflict rule above are persisted.
            Config.Save();
            // A non-null render pipeline asset means a scriptable pipeline is active, where
            // OnRenderImage is not called. The warning is only logged; the other overlays keep
            // working.
            if (GraphicsSettings.currentRenderPipeline != null)
                Logger.LogWarning("Optical distortion uses OnRenderImage and requires the Built-in Render Pipeline. The other visual effects remain available.");

            Logger.LogInfo($"{PluginName} {PluginVersion} initialized. {_menuKey.Value} opens settings; {_toggleKey.Value} toggles effects.");
        }

        private void OnDestroy()
        {
            // Persists any settings changed since the last explicit save before the plugin goes
            // away.
            Config.Save();
            if (_opticalDistortionRenderer != null)
            {
                // The ownership flag decides the cleanup: a component this plugin added is
                // destroyed, while one it found already on the camera is only switched off.
                if (_ownsOpticalDistortionRenderer) Destroy(_opticalDistortionRenderer);
                else _opticalDistortionRenderer.enabled = false;
            }
            // Frees every generated texture and nulls the cached styles.
            DestroyTextures();
        }

        private void Update()
        {
            // Update runs before OnGUI in a frame. So on the frame a new key is captured, the
            // waiting flags are still set and this check skips it, and a key that is only being
            // rebound does not also toggle the menu.
            if (!_waitingForMenuKey && !_waitingForToggleKey && _menuKey.Value.IsDown())
            {
                _menuOpen = !_menuOpen;
                // Closing the menu also cancels any pending key capture and saves the edits made
                // in the window.
                if (!_menuOpen)
                {
                    _waitingForMenuKey = false;
                    _waitingForToggleKey = false;
                    Config.Save();
                }
            }

            // Guarded the same way as the menu key, so pressing a key while rebinding does not
            // flip the effects.
            if (!_waitingForMenuKey && !_waitingForToggleKey && _toggleKey.Value.IsDown())
            {
                // The next state is the inverse of "currently active". Worked case:
                // `_manualEnabled` true and `_enabled` false means not active, so `next` is true
                // and both become true. When both are true, `next` is false.
                bool next = !_manualEnabled || !_enabled.Value;
                _manualEnabled = next;
                _enabled.Value = next;
                Config.Save();
                Logger.LogInfo($"Eternal Frost {(_manualEnabled ? "enabled" : "disabled")} ({_toggleKey.Value}).");
            }

            // Each Rebuild clamps to the same bounds as the config range, so after one rebuild the
            // length equals the configured count and this check stays quiet until the count
            // changes again. A rebuild re-randomises every particle of that kind.
            if (_snow.Length != _snowflakeCount.Value)
            {
                RebuildSnow();
            }

            if (_sand.Length != _sandParticleCount.Value)
            {
                RebuildSand();
            }

            if (_bubbles.Length != _underwaterBubbleCount.Value)
            {
                RebuildBubbles();
            }

            if (_sakuraPetals.Length != _sakuraPetalCount.Value)
            {
                RebuildSakuraPetals();
            }

            if (_sakuraFireflies.Length != _sakuraFireflyCount.Value)
            {
                RebuildSakuraFireflies();
            }

            // Re-resolves `Camera.main` when the cached camera is gone or disabled, and otherwise
            // every 0.5 s of unscaled time. This catches a scene change that swaps cameras without
            // searching every frame.
            if (_mainCamera == null || !_mainCamera.isActiveAndEnabled || Time.unscaledTime >= _nextMainCameraLookupTime)
            {
                _mainCamera = Camera.main;
                _nextMainCameraLookupTime = Time.unscaledTime + 0.5f;
            }

            // Runs before the master-switch return below, so turning the effects off still
            // disables the distortion component.
            SyncOpticalDistortionRenderer();

            // With effects off, particles freeze in place and the player position is marked
            // invalid, so both glows stay hidden until the position is recomputed.
            if (!_manualEnabled || !_enabled.Value)
            {
                _hasPlayerScreenPosition = false;
                return;
            }

            // Snow and sand step with scaled Time.deltaTime, so they stop when the game's time
            // scale is 0. Bubbles, petals and fireflies use unscaled delta and keep moving during
            // a pause.
            if (_snowEnabled.Value) UpdateSnow(Time.deltaTime);
            if (_sandstormEnabled.Value) UpdateSand(Time.deltaTime);
            if (_underwaterEffectEnabled.Value) UpdateBubbles(Time.unscaledDeltaTime);
            if (_sakuraPetalsEnabled.Value) UpdateSakuraPetals(Time.unscaledDeltaTime);
            if (_sakuraFirefliesEnabled.Value) UpdateSakuraFireflies(Time.unscaledDeltaTime);
            // The player is only projected to the screen when one of the two glows that need it is
            // enabled.
            if (_warmGlowEnabled.Value || _underwaterPlayerLightEnabled.Value) UpdatePlayerScreenPosition();
            else _hasPlayerScreenPosition = false;
        }

        /// <summary>
        /// Keeps a single ScreenSpaceOpticalDistortion component attached to the current main
        /// camera, configured and enabled only while the distortion should run.
        /// </summary>
        private void SyncOpticalDistortionRenderer()
        {
            // A strength of 0.001 or less counts as off, which avoids running a full-screen pass
            // that would change nothing.
            bool shouldRun = _manualEnabled && _enabled.Value && _opticalDistortionEnabled.Value && _opticalDistortionStrength.Value > 0.001f;

            // When the main camera changes, the component on the old camera is released by the
            // ownership rule. Then the reference is cleared and a new one is obtained for the new
            // camera below.
            if (_distortionCamera != _mainCamera)
            {
                if (_opticalDistortionRenderer != null)
                {
                    if (_ownsOpticalDistortionRenderer) Destroy(_opticalDistortionRenderer);
                    else _opticalDistortionRenderer.enabled = false;
                }

                _opticalDistortionRenderer = null;
                _ownsOpticalDistortionRenderer = false;
                _distortionCamera = _mainCamera;
            }

            // With no camera or nothing to do, only enabling is withheld. The component itself
            // stays attached, so it can be turned back on without being added again.
            if (!shouldRun || _mainCamera == null)
            {
                if (_opticalDistortionRenderer != null) _opticalDistortionRenderer.enabled = false;
                return;
            }

            // An existing component on the camera is reused and left unowned. Only when none
            // exists does this plugin add one and take ownership.
            if (_opticalDistortionRenderer == null)
            {
                _opticalDistortionRenderer = _mainCamera.GetComponent<ScreenSpaceOpticalDistortion>();
                if (_opticalDistortionRenderer == null)
                {
                    _opticalDistortionRenderer = _mainCamera.gameObject.AddComponent<ScreenSpaceOpticalDistortion>();
                    _ownsOpticalDistortionRenderer = true;
                }
            }

            if (_opticalDistortionRenderer == null) return;

            // Parameters are pushed every frame, so slider changes in the menu show up
            // immediately.
            _opticalDistortionRenderer.SetParameters(
                _opticalDistortionStrength.Value,
                _opticalDistortionSpeed.Value,
                _opticalDistortionWaveSize.Value,
                _opticalDistortionArea.Value,
                _opticalDistortionQuality.Value);
            _opticalDistortionRenderer.enabled = true;
        }

        /// <summary>
        /// Starting positions are spread over the whole screen, so the snowfall looks full at once
        /// instead of arriving from the top edge.
        /// </summary>
        private void RebuildSnow()
        {
            // The clamp matches the 0–300 config range, which keeps the count check in Update
            // stable.
            int count = Mathf.Clamp(_snowflakeCount.Value, 0, 300);
            _snow = new SnowParticle[count];

            for (int i = 0; i < count; i++)
            {
                // Speed is in screen heights per second (a speed of 0.05 takes 20 s to cross),
                // Drift is the horizontal sway amplitude, Size is in pixels, and Phase offsets
                // each flake's sine waves.
                _snow[i] = new SnowParticle
                {
                    X = UnityEngine.Random.value,
                    Y = UnityEngine.Random.value,
                    Speed = UnityEngine.Random.Range(0.025f, 0.095f),
                    Drift = UnityEngine.Random.Range(0.008f, 0.035f),
                    Size = UnityEngine.Random.Range(1.5f, 5.5f),
                    Phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f)
                };
            }
        }

        /// <summary>
        /// Moves each flake down by Speed·delta and sways it sideways with a sine that has its own
        /// phase. Flakes that leave the screen are wrapped back in.
        /// </summary>
        private void UpdateSnow(float delta)
        {
            for (int i = 0; i < _snow.Length; i++)
            {
                SnowParticle flake = _snow[i];
                flake.Y += flake.Speed * delta;
                // The sway uses scaled Time.time, so its phase freezes along with the fall when
                // the time scale is 0.
                flake.X += Mathf.Sin(Time.time * 0.7f + flake.Phase) * flake.Drift * delta;

                // A flake that falls below the bottom respawns just above the top at a random
                // column, so it slides into view instead of popping in.
                if (flake.Y > 1.03f)
                {
                    flake.Y = -0.03f;
                    flake.X = UnityEngine.Random.value;
                }

                // Horizontal wrap with a 0.02 margin on each side, so a flake that drifts out of
                // one side comes back in from the other.
                if (flake.X < -0.02f) flake.X = 1.02f;
                if (flake.X > 1.02f) flake.X = -0.02f;

                // SnowParticle is a struct, so the modified copy must be written back into the
                // array or the move is lost.
                _snow[i] = flake;
            }
        }

        /// <summary>
        /// Sand starts up to 5% beyond each side edge, so some streaks begin partly off screen.
        /// </summary>
        private void RebuildSand()
        {
            int count = Mathf.Clamp(_sandParticleCount.Value, 0, 600);
            _sand = new SandParticle[count];

            for (int i = 0; i < count; i++)
            {
                _sand[i] = new SandParticle
                {
                    X = UnityEngine.Random.Range(-0.05f, 1.05f),
                    Y = UnityEngine.Random.value,
                    Speed = UnityEngine.Random.Range(0.42f, 1f),
                    Drift = UnityEngine.Random.Range(0.006f, 0.022f),
                    Height = UnityEngine.Random.Range(1.2f, 2.8f),
                    Length = UnityEngine.Random.Range(7f, 19f),
                    Opacity = UnityEngine.Random.Range(0.38f, 0.95f),
                    Tone = UnityEngine.Random.value,
                    Phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f)
                };
            }
        }

        /// <summary>
        /// Blows each grain leftward and slightly downward, with the wind setting scaling both
        /// directions.
        /// </summary>
        private void UpdateSand(float delta)
        {
            float wind = _sandWindSpeed.Value;

            float time = Time.unscaledTime;

            for (int i = 0; i < _sand.Length; i++)
            {
                SandParticle grain = _sand[i];
                // Worked case: Speed 1 with the default wind 1.7 gives 1·1.7·0.34 ≈ 0.58 screen
                // widths per second, so about 1.7 s to cross the screen.
                grain.X -= grain.Speed * wind * 0.34f * delta;
                // The 0.006 constant biases grains downward, while the per-grain sine makes them
                // bob. Wind scales both, so stronger wind also means a steeper fall.
                grain.Y += (0.006f + Mathf.Sin(time * 2.1f + grain.Phase) * grain.Drift) * wind * delta;

                // Grains leaving the left edge re-enter at the right at a new random height, so
                // they do not travel in fixed rows.
                if (grain.X < -0.08f)
                {
                    grain.X = 1.08f;
                    grain.Y = UnityEngine.Random.value;
                }

                // Vertical wrap keeps grains pushed down by the bias, or up by the sine, cycling
                // within a 0.06 margin.
                if (grain.Y > 1.06f) grain.Y = -0.06f;
                else if (grain.Y < -0.06f) grain.Y = 1.06f;

                _sand[i] = grain;
            }
        }

        /// <summary>
        /// Same seeding scheme as snow, clamped to the 0–100 bubble range. Sizes are 5–15 pixels
        /// before screen scaling.
        /// </summary>
        private void RebuildBubbles()
        {
            int count = Mathf.Clamp(_underwaterBubbleCount.Value, 0, 100);
            _bubbles = new BubbleParticle[count];

            for (int i = 0; i < count; i++)
            {
                _bubbles[i] = new BubbleParticle
                {
                    X = UnityEngine.Random.value,
                    Y = UnityEngine.Random.value,
                    Speed = UnityEngine.Random.Range(0.025f, 0.085f),
                    Drift = UnityEngine.Random.Range(0.006f, 0.024f),
                    Size = UnityEngine.Random.Range(5f, 15f),
                    Phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f)
                };
            }
        }

        private void UpdateBubbles(float delta)
        {
            // Skips frames that report no elapsed time. Bubbles otherwise use unscaled time, so
            // they keep rising while the game is paused.
            if (delta <= 0f) return;

            float speed = _underwaterEffectSpeed.Value;
            float time = Time.unscaledTime;

            for (int i = 0; i < _bubbles.Length; i++)
            {
                BubbleParticle bubble = _bubbles[i];
                // Y decreases, so bubbles rise. The Speed setting scales both the rise and the
                // sideways sway.
                bubble.Y -= bubble.Speed * speed * delta;
                bubble.X += Mathf.Sin(time * 0.75f + bubble.Phase) * bubble.Drift * speed * delta;

                // Bubbles that pass the top re-enter from below the bottom with a fresh column and
                // size, so repeats look different.
                if (bubble.Y < -0.06f)
                {
                    bubble.Y = 1.04f;
                    bubble.X = UnityEngine.Random.value;
                    bubble.Size = UnityEngine.Random.Range(5f, 15f);
                }

                if (bubble.X < -0.03f) bubble.X = 1.03f;
                else if (bubble.X > 1.03f) bubble.X = -0.03f;

                _bubbles[i] = bubble;
            }
        }

        /// <summary>
        /// Petals carry a rotation in degrees and a spin of up to ±55 degrees per second. Tone
        /// later drives their size, opacity and colour.
        /// </summary>
        private void RebuildSakuraPetals()
        {
            int count = Mathf.Clamp(_sakuraPetalCount.Value, 0, 260);
            _sakuraPetals = new SakuraPetalParticle[count];

            for (int i = 0; i < count; i++)
            {
                _sakuraPetals[i] = new SakuraPetalParticle
                {
                    X = UnityEngine.Random.value,
                    Y = UnityEngine.Random.value,
                    Speed = UnityEngine.Random.Range(0.035f, 0.12f),
                    Drift = UnityEngine.Random.Range(0.012f, 0.045f),
                    Size = UnityEngine.Random.Range(8f, 19f),
                    Rotation = UnityEngine.Random.Range(0f, 360f),
                    RotationSpeed = UnityEngine.Random.Range(-55f, 55f),
                    Phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f),
                    Tone = UnityEngine.Random.value
                };
            }
        }

        private void UpdateSakuraPetals(float delta)
        {
            // Same zero-delta guard as the bubbles. Petals use unscaled time and animate through
            // pauses.
            if (delta <= 0f) return;

            float speed = _sakuraPetalSpeed.Value;
            float time = Time.unscaledTime;

            for (int i = 0; i < _sakuraPetals.Length; i++)
            {
                SakuraPetalParticle petal = _sakuraPetals[i];
                petal.Y += petal.Speed * speed * delta;
                // The extra Drift·0.18 term gives every petal a steady rightward lean on top of
                // the sine sway, like a light constant breeze.
                petal.X += (Mathf.Sin(time * 0.72f + petal.Phase) * petal.Drift + petal.Drift * 0.18f) * speed * delta;
                // Spin is multiplied by the speed setting, so faster wind also spins the petals
                // faster.
                petal.Rotation += petal.RotationSpeed * speed * delta;

                // A respawned petal gets a new column, size and tone, so the colour mix keeps
                // changing.
                if (petal.Y > 1.08f)
                {
                    petal.Y = -0.08f;
                    petal.X = UnityEngine.Random.value;
                    petal.Size = UnityEngine.Random.Range(8f, 19f);
                    petal.Tone = UnityEngine.Random.value;
                }

                // Horizontal wrap is needed here more than for snow, because the constant
                // rightward lean keeps pushing petals off the right edge.
                if (petal.X < -0.05f) petal.X = 1.05f;
                else if (petal.X > 1.05f) petal.X = -0.05f;

                _sakuraPetals[i] = petal;
            }
        }

        /// <summary>
        /// Fireflies are few (up to 48), slow (0.008–0.026 screen heights per second) and large
        /// (10–24 pixels before scaling).
        /// </summary>
        private void RebuildSakuraFireflies()
        {
            int count = Mathf.Clamp(_sakuraFireflyCount.Value, 0, 48);
            _sakuraFireflies = new SakuraFireflyParticle[count];

            for (int i = 0; i < count; i++)
            {
                _sakuraFireflies[i] = new SakuraFireflyParticle
                {
                    X = UnityEngine.Random.value,
                    Y = UnityEngine.Random.value,
                    Speed = UnityEngine.Random.Range(0.008f, 0.026f),
                    Drift = UnityEngine.Random.Range(0.012f, 0.040f),
                    Size = UnityEngine.Random.Range(10f, 24f),
                    Phase = UnityEngine.Random.Range(0f, Mathf.PI * 2f)
                };
            }
        }

        private void UpdateSakuraFireflies(float delta)
        {
            if (delta <= 0f) return;

            float speed = _sakuraFireflySpeed.Value;
            float time = Time.unscaledTime;

            for (int i = 0; i < _sakuraFireflies.Length; i++)
            {
                SakuraFireflyParticle firefly = _sakuraFireflies[i];
                // Fireflies drift upward like bubbles, but with a slower sway frequency of 0.48.
                firefly.Y -= firefly.Speed * speed * delta;
                firefly.X += Mathf.Sin(time * 0.48f + firefly.Phase) * firefly.Drift * speed * delta;

                if (firefly.Y < -0.06f)
                {
                    firefly.Y = 1.06f;
                    firefly.X = UnityEngine.Random.value;
                }

                if (firefly.X < -0.04f) firefly.X = 1.04f;
                else if (firefly.X > 1.04f) firefly.X = -0.04f;

                _sakuraFireflies[i] = firefly;
            }
        }

        /// <summary>
        /// Projects the player to GUI pixels for the glows. If anything is missing or the point
        /// falls far off screen, the position is marked invalid instead.
        /// </summary>
        private void UpdatePlayerScreenPosition()
        {
            // The lookup runs on its 0.75 s timer even while a transform is cached, so a player
            // object that was replaced is picked up.
            if (_playerTransform == null || Time.unscaledTime >= _nextPlayerLookupTime)
            {
                RefreshPlayerReference();
            }

            if (_playerTransform == null)
            {
                _hasPlayerScreenPosition = false;
                return;
            }

            // A fallback in case the camera went away since Update's half-second check.
            if (_mainCamera == null || !_mainCamera.isActiveAndEnabled) _mainCamera = Camera.main;
            if (_mainCamera == null)
            {
                _hasPlayerScreenPosition = false;
                return;
            }

            // Aims the light slightly above the transform's origin, 0.18 world units up.
            Vector3 playerChest = _playerTransform.position + Vector3.up * 0.18f;
            Vector3 screen = _mainCamera.WorldToScreenPoint(playerChest);
            // A z of 0 or less means the point is behind the camera. Points up to one screen size
            // past any edge are still accepted, so a glow can remain partly visible when the
            // player is just off screen.
            if (screen.z <= 0f || screen.x < -Screen.width || screen.x > Screen.width * 2f ||
                screen.y < -Screen.height || screen.y > Screen.height * 2f)
            {
                _hasPlayerScreenPosition = false;
                return;
            }

            // Screen coordinates grow upward while GUI coordinates grow downward, so y is flipped.
            // Worked case: height 1080 and screen y 300 give GUI y 780.
            _playerScreenPosition = new Vector2(screen.x, Screen.height - screen.y);
            _hasPlayerScreenPosition = true;
        }

        /// <summary>
        /// Prefers the game's HeroController singleton and falls back to the object tagged
        /// "Player". Either way it reschedules the next lookup first.
        /// </summary>
        private void RefreshPlayerReference()
        {
            _nextPlayerLookupTime = Time.unscaledTime + 0.75f;
            _playerTransform = FindHeroControllerTransform();

            if (_playerTransform == null)
            {
                try
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");
                    if (player != null) _playerTransform = player.transform;
                }
                catch (UnityException)
                {
                    // The tag may not be configured while the game is initializing.
                }
            }

            if (_playerTransform == null)
            {
                _hasPlayerScreenPosition = false;
                return;
            }

            // A successful lookup also refreshes the camera, so the next projection uses the
            // current one.
            _mainCamera = Camera.main;
        }

        /// <summary>
        /// Finds the player transform through reflection, so the plugin does not need a
        /// compile-time reference to the game assembly. Any failure is logged at debug level and
        /// returns null.
        /// </summary>
        private Transform FindHeroControllerTransform()
        {
            try
            {
                Type heroType = null;
                System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Takes the first loaded assembly that defines a type whose full name is exactly
                // "HeroController", which is a type without a namespace.
                for (int i = 0; i < assemblies.Length && heroType == null; i++)
                {
                    heroType = assemblies[i].GetType("HeroController", false);
                }

                if (heroType == null) return null;

                object instance = null;

                // Looks for a static "instance" property first, then a static field of the same
                // name, whatever their visibility.
                System.Reflection.PropertyInfo property = heroType.GetProperty("instance",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (property != null) instance = property.GetValue(null, null);

                if (instance == null)
                {
                    System.Reflection.FieldInfo field = heroType.GetField("instance",
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (field != null) instance = field.GetValue(null);
                }

                // The singleton may be a Component or a GameObject; any other kind of object
                // yields null.
                Component component = instance as Component;
                if (component != null) return component.transform;

                GameObject gameObject = instance as GameObject;
                if (gameObject != null) return gameObject.transform;
            }
            catch (Exception ex)
            {
                // Only the exception type name is logged, which keeps the log short when the
                // lookup fails repeatedly during loading.
                Logger.LogDebug("Could not get HeroController: " + ex.GetType().Name);
            }

            return null;
        }

        private void OnGUI()
        {
            // Runs on every OnGUI event before anything is drawn, so a KeyDown can be captured
            // while a rebind is pending.
            HandleHotkeyCapture();

            // OnGUI is called several times per frame, for layout and input as well as Repaint.
            // Limiting the overlays to Repaint draws each one exactly once per frame.
            if (_manualEnabled && _enabled.Value && Event.current.type == EventType.Repaint)
            {
                float width = Screen.width;
                float height = Screen.height;
                if (width > 0f && height > 0f)
                {
                    // Call order is layering: each call paints over the previous ones. The colour
                    // tints go first, the winter and summer particles after them, then the
                    // underwater layers, and the sakura vignette ends up on top.
                    DrawColdTint(width, height);
                    DrawYellowTint(width, height);
                    DrawRedTint(width, height);
                    DrawVignette(width, height);
                    DrawHeatHaze(width, height);
                    DrawWarmGlow(width, height);
                    DrawSnow(width, height);
                    DrawSand(width, height);
                    DrawUnderwaterBlueTint(width, height);
                    DrawUnderwaterEffect(width, height);
                    DrawUnderwaterVignette(width, height);
                    DrawUnderwaterPlayerLight(width, height);
                    DrawSakuraPinkFilter(width, height);
                    DrawSakuraFireflies(width, height);
                    DrawSakuraPetals(width, height);
                    DrawSakuraVignette(width, height);
                }
            }

            // The menu is drawn after all overlays so it stays readable. Styles are built lazily
            // here because GUI.skin is only usable inside OnGUI.
            if (_menuOpen)
            {
                EnsureUiStyles();
                DrawSettingsMenu();
            }
        }

        private void DrawColdTint(float w, float h)
        {
            if (_white == null || !_coldFilterEnabled.Value) return;

            // The pulse swings between 0.84 and 1.0. With the default tint of 0.18 the alpha
            // varies from about 0.151 to 0.18, and it uses scaled time, so it holds still while
            // the game is paused.
            float pulse = 0.92f + Mathf.Sin(Time.time * 0.45f) * 0.08f;
            GUI.color = new Color(0.48f, 0.78f, 1f, _blueTint.Value * pulse);
            GUI.DrawTexture(new Rect(0, 0, w, h), _white);
            // GUI.color is global IMGUI state, so each draw helper resets it for the ones that
            // follow.
            GUI.color = Color.white;
        }

        private void DrawYellowTint(float w, float h)
        {
            if (_white == null || !_yellowFilterEnabled.Value) return;

            // The clamp repeats the config range. A strength at or near zero skips the draw call
            // completely.
            float alpha = Mathf.Clamp(_yellowFilterStrength.Value, 0f, 0.5f);
            if (alpha <= 0.001f) return;

            GUI.color = new Color(1f, 0.84f, 0.30f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _white);
            GUI.color = Color.white;
        }

        private void DrawRedTint(float w, float h)
        {
            if (_white == null || !_redFilterEnabled.Value) return;

            float alpha = Mathf.Clamp(_redFilterStrength.Value, 0f, 0.4f);
            if (alpha <= 0.001f) return;

            GUI.color = new Color(0.92f, 0.20f, 0.13f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _white);
            GUI.color = Color.white;
        }

        private void DrawVignette(float w, float h)
        {
            if (!_vignetteEnabled.Value || _vignetteTexture == null) return;

            float alpha = Mathf.Clamp01(_vignetteStrength.Value);
            if (alpha <= 0.001f) return;

            float innerRadius = Mathf.Clamp(_vignetteRadius.Value, 0.35f, 0.88f);
            // The mask is rebuilt only when the radius has moved by more than 0.002 from the value
            // last baked. Dragging the radius slider rewrites the 256x256 texture on each such
            // step.
            if (Mathf.Abs(innerRadius - _builtVignetteRadius) > 0.002f)
                RebuildVignetteTexture(innerRadius);

            Color edgeColor;
            // Cases 1–3 match the selector's button order. Any other value falls through to the
            // near-black default.
            switch (_vignetteColor.Value)
            {
                case 1: edgeColor = new Color(0.64f, 0.10f, 0.075f, alpha); break;
                case 2: edgeColor = new Color(0.86f, 0.58f, 0.16f, alpha); break;
                case 3: edgeColor = new Color(0.69f, 0.51f, 0.30f, alpha); break;
                default: edgeColor = new Color(0.015f, 0.022f, 0.032f, alpha); break;
            }

            GUI.color = edgeColor;
            // The mask is white with alpha only, so GUI.color supplies both the edge colour and
            // the overall strength.
            GUI.DrawTexture(new Rect(0, 0, w, h), _vignetteTexture, ScaleMode.StretchToFill, true);
            GUI.color = Color.white;
        }

        /// <summary>
        /// Scrolls a tiling shimmer texture over the bottom part of the screen, tinted warm.
        /// </summary>
        private void DrawHeatHaze(float w, float h)
        {
            if (_heatHazeTexture == null || !_heatHazeEnabled.Value) return;

            float strength = Mathf.Clamp01(_heatHazeStrength.Value);
            if (strength <= 0.001f) return;

            float coverage = Mathf.Clamp(_heatHazeArea.Value, 0.2f, 1f);
            float height = h * coverage;
            float anim = Mathf.Clamp(_heatHazeSpeed.Value, 0.1f, 3f);
            float time = Time.unscaledTime;
            // With wrap mode Repeat, the UV offset grows without bound and the texture simply
            // tiles. At speed 1 it advances 0.075 per second, so the pattern repeats about every
            // 13.3 s.
            float offsetY = time * 0.075f * anim;
            float offsetX = Mathf.Sin(time * 0.31f * anim) * 0.018f;

            Rect uv = new Rect(offsetX, offsetY, 1f, 1f);
            // The area is anchored to the bottom edge. Worked case: height 1080 with coverage 0.55
            // gives a 594-pixel band starting at y 486.
            Rect area = new Rect(0, h - height, w, height);

            // The texture's own alpha is low, and it is further scaled by strength·0.78, so even
            // full strength stays a faint shimmer.
            GUI.color = new Color(1f, 0.82f, 0.54f, strength * 0.78f);
            GUI.DrawTextureWithTexCoords(area, _heatHazeTexture, uv);
            GUI.color = Color.white;
        }

        private void DrawUnderwaterBlueTint(float w, float h)
        {
            if (_white == null || !_underwaterBlueFilterEnabled.Value) return;

            // The clamp of 0.65 matches the config range for this filter, which is higher than the
            // other colour filters allow.
            float alpha = Mathf.Clamp(_underwaterBlueFilterStrength.Value, 0f, 0.65f);
            if (alpha <= 0.001f) return;

            GUI.color = new Color(0.08f, 0.42f, 0.68f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _white);
            GUI.color = Color.white;
        }

        private void DrawUnderwaterVignette(float w, float h)
        {
            if (!_underwaterVignetteEnabled.Value || _underwaterVignetteTexture == null) return;

            float alpha = Mathf.Clamp01(_underwaterVignetteStrength.Value);
            if (alpha <= 0.001f) return;

            float innerRadius = Mathf.Clamp(_underwaterVignetteRadius.Value, 0.35f, 0.88f);
            // Uses its own baked radius and mask, independent of the summer vignette, so the two
            // can have different sizes.
            if (Mathf.Abs(innerRadius - _builtUnderwaterVignetteRadius) > 0.002f)
                RebuildUnderwaterVignetteTexture(innerRadius);

            // A near-black tint, so the edges darken without adding colour.
            GUI.color = new Color(0.002f, 0.003f, 0.006f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _underwaterVignetteTexture, ScaleMode.StretchToFill, true);
            GUI.color = Color.white;
        }

        private void DrawUnderwaterEffect(float w, float h)
        {
            if (!_underwaterEffectEnabled.Value || _bubbleTexture == null || _bubbles.Length == 0) return;

            float strength = Mathf.Clamp01(_underwaterEffectStrength.Value);
            if (strength <= 0.001f) return;

            // An exponent below 1 lifts low settings. Worked case: strength 0.5 becomes about
            // 0.607, so bubbles stay visible at modest values.
            float boostedStrength = Mathf.Pow(strength, 0.72f);
            // Sizes scale with the shorter screen side relative to 720 pixels. 1080 gives 1.5, and
            // 480 would give 0.67, which is clamped up to 0.75.
            float scale = Mathf.Clamp(Mathf.Min(w, h) / 720f, 0.75f, 1.8f);
            float blur = Mathf.Clamp01(_underwaterBubbleBlur.Value);

            for (int i = 0; i < _bubbles.Length; i++)
            {
                BubbleParticle bubble = _bubbles[i];
                float shimmer = 0.78f + 0.22f * Mathf.Sin(Time.unscaledTime * 1.8f + bubble.Phase);
                float size = bubble.Size * scale;
                // The shimmer runs from 0.56 to 1.0, so each bubble's alpha ranges from about 0.54
                // to 0.72 of the boosted strength.
                float alpha = boostedStrength * (0.30f + shimmer * 0.42f);
                float centerX = bubble.X * w;
                float centerY = bubble.Y * h;

                // The blur setting cross-fades two layers: the blurred ring gets alpha·blur and is
                // drawn up to 28% larger, while the crisp ring gets alpha·(1−blur). Worked case:
                // at 0.5, each layer draws at half alpha and the soft one is 14% larger.
                if (blur > 0.001f && _bubbleBlurTexture != null)
                {
                    float blurSize = size * (1f + blur * 0.28f);
                    float blurAlpha = alpha * blur;
                    GUI.color = new Color(0.96f, 0.99f, 1f, blurAlpha);
                    GUI.DrawTexture(
                        new Rect(centerX - blurSize * 0.5f, centerY - blurSize * 0.5f, blurSize, blurSize),
                        _bubbleBlurTexture,
                        ScaleMode.StretchToFill,
                        true);
                }

                // Skipping a near-zero crisp alpha avoids a wasted draw when blur is at or near 1.
                float crispAlpha = alpha * (1f - blur);
                if (crispAlpha > 0.001f)
                {
                    GUI.color = new Color(1f, 1f, 1f, crispAlpha);
                    GUI.DrawTexture(
                        new Rect(centerX - size * 0.5f, centerY - size * 0.5f, size, size),
                        _bubbleTexture,
                        ScaleMode.StretchToFill,
                        true);
                }
            }

            GUI.color = Color.white;
        }

        private void DrawUnderwaterPlayerLight(float w, float h)
        {
            // Needs a valid projected player position, which Update computes only while this light
            // or the warm glow is enabled.
            if (_underwaterPlayerLight == null || !_underwaterPlayerLightEnabled.Value || !_hasPlayerScreenPosition) return;

            float strength = Mathf.Clamp(_underwaterPlayerLightStrength.Value, 0f, 1.5f);
            if (strength <= 0.001f) return;

            float pulse = 0.98f + Mathf.Sin(Time.unscaledTime * 1.6f) * 0.02f;
            // The radius is a fraction of the shorter screen side. Worked case: 0.20 on a
            // 1080-pixel-tall screen gives a 216-pixel radius.
            float radius = Mathf.Min(w, h) * Mathf.Clamp(_underwaterPlayerLightRadius.Value, 0.06f, 0.5f);
            float size = radius * 2f;

            // Two stacked draws: a wide pale-blue halo, then a smaller white core at 58% of the
            // size, brightening the centre.
            Rect outer = new Rect(_playerScreenPosition.x - radius, _playerScreenPosition.y - radius, size, size);
            GUI.color = new Color(0.78f, 0.91f, 1f, Mathf.Clamp01(0.34f * strength * pulse));
            GUI.DrawTexture(outer, _underwaterPlayerLight, ScaleMode.StretchToFill, true);

            float innerSize = size * 0.58f;
            Rect inner = new Rect(
                _playerScreenPosition.x - innerSize * 0.5f,
                _playerScreenPosition.y - innerSize * 0.5f,
                innerSize,
                innerSize);
            GUI.color = new Color(1f, 1f, 1f, Mathf.Clamp01(0.26f * strength * pulse));
            GUI.DrawTexture(inner, _underwaterPlayerLight, ScaleMode.StretchToFill, true);

            GUI.color = Color.white;
        }

        private void DrawSakuraPinkFilter(float w, float h)
        {
            if (_white == null || !_sakuraFilterEnabled.Value) return;

            // Limited to 0.45 to match the config range.
            float alpha = Mathf.Clamp(_sakuraFilterStrength.Value, 0f, 0.45f);
            if (alpha <= 0.001f) return;

            GUI.color = new Color(1f, 0.60f, 0.75f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _white);
            GUI.color = Color.white;
        }

        private void DrawSakuraPetals(float w, float h)
        {
            if (!_sakuraPetalsEnabled.Value || _sakuraPetalTexture == null || _sakuraPetals.Length == 0) return;

            float alpha = Mathf.Clamp01(_sakuraPetalOpacity.Value);
            if (alpha <= 0.001f) return;

            // The screen scale (clamped to 0.72–1.85) and the user's size setting multiply, so
            // petals stay proportional across resolutions.
            float scale = Mathf.Clamp(Mathf.Min(w, h) / 720f, 0.72f, 1.85f) * Mathf.Clamp(_sakuraPetalSize.Value, 0.5f, 2.2f);
            float time = Time.unscaledTime;

            for (int i = 0; i < _sakuraPetals.Length; i++)
            {
                SakuraPetalParticle petal = _sakuraPetals[i];
                // Tone controls three things at once. Tone 0 gives petals at 52% size and alpha
                // with the deeper pink, and tone 1 gives full-size, near-white petals.
                float tone = Mathf.Lerp(0.52f, 1f, petal.Tone);
                float shimmer = 0.88f + 0.12f * Mathf.Sin(time * 1.1f + petal.Phase);
                float size = petal.Size * scale * tone;
                float particleAlpha = alpha * tone * shimmer;
                Color petalColor = Color.Lerp(
                    new Color(1f, 0.70f, 0.82f, particleAlpha),
                    new Color(1f, 0.93f, 0.96f, particleAlpha),
                    petal.Tone);

                // The petal rectangle is 78% as wide as it is tall, to suit the petal shape in the
                // texture.
                Rect rect = new Rect(petal.X * w - size * 0.5f, petal.Y * h - size * 0.5f, size * 0.78f, size);
                // RotateAroundPivot changes the global GUI.matrix, so it is saved and restored
                // around each petal. Without this, rotations would pile up across petals and the
                // later overlays.
                Matrix4x4 oldMatrix = GUI.matrix;
                GUIUtility.RotateAroundPivot(petal.Rotation, rect.center);
                GUI.color = petalColor;
                GUI.DrawTexture(rect, _sakuraPetalTexture, ScaleMode.StretchToFill, true);
                GUI.matrix = oldMatrix;
            }

            GUI.color = Color.white;
        }

        private void DrawSakuraVignette(float w, float h)
        {
            if (!_sakuraVignetteEnabled.Value || _sakuraVignetteTexture == null) return;

            float alpha = Mathf.Clamp01(_sakuraVignetteStrength.Value);
            if (alpha <= 0.001f) return;

            float innerRadius = Mathf.Clamp(_sakuraVignetteRadius.Value, 0.35f, 0.88f);
            // The sakura mask is baked and rebuilt exactly like the summer one, but tracks its own
            // radius.
            if (Mathf.Abs(innerRadius - _builtSakuraVignetteRadius) > 0.002f)
                RebuildSakuraVignetteTexture(innerRadius);

            GUI.color = new Color(0.22f, 0.035f, 0.105f, alpha);
            GUI.DrawTexture(new Rect(0, 0, w, h), _sakuraVignetteTexture, ScaleMode.StretchToFill, true);
            GUI.color = Color.white;
        }

        private void DrawSakuraFireflies(float w, float h)
        {
            if (!_sakuraFirefliesEnabled.Value || _sakuraGlowTexture == null || _sakuraFireflies.Length == 0) return;

            float brightness = Mathf.Clamp(_sakuraFireflyBrightness.Value, 0f, 1.5f);
            if (brightness <= 0.001f) return;

            float scale = Mathf.Clamp(Mathf.Min(w, h) / 720f, 0.72f, 1.85f);
            float time = Time.unscaledTime;

            for (int i = 0; i < _sakuraFireflies.Length; i++)
            {
                SakuraFireflyParticle firefly = _sakuraFireflies[i];
                // Flicker runs from 0.42 to 1.0. It scales the size between about 1.0 and 1.2
                // times and the alpha linearly.
                float flicker = 0.42f + 0.58f * (0.5f + 0.5f * Mathf.Sin(time * 1.7f + firefly.Phase));
                float size = firefly.Size * scale * (0.85f + flicker * 0.35f);
                // Worked case: brightness 0.7 at full flicker gives alpha 0.406. Brightness values
                // up to 1.5 are clamped to 1 here.
                float alpha = Mathf.Clamp01(brightness * flicker * 0.58f);

                // The blend factor depends only on the phase, so each firefly keeps a fixed hue
                // somewhere between amber and pink.
                GUI.color = Color.Lerp(
                    new Color(1f, 0.68f, 0.34f, alpha),
                    new Color(1f, 0.54f, 0.73f, alpha),
                    0.5f + 0.5f * Mathf.Sin(firefly.Phase));
                GUI.DrawTexture(new Rect(firefly.X * w - size * 0.5f, firefly.Y * h - size * 0.5f, size, size), _sakuraGlowTexture, ScaleMode.StretchToFill, true);
            }

            GUI.color = Color.white;
        }

        private void DrawWarmGlow(float w, float h)
        {
            if (_warmGlow == null || !_warmGlowEnabled.Value || !_hasPlayerScreenPosition) return;

            float strength = Mathf.Clamp(_warmGlowStrength.Value, 0f, 1.5f);
            if (strength <= 0.001f) return;

            // Two sine waves at different rates give an irregular, flame-like pulse between about
            // 0.92 and 1.0.
            float pulse = 0.96f + Mathf.Sin(Time.unscaledTime * 2.7f) * 0.025f + Mathf.Sin(Time.unscaledTime * 6.3f + 1.4f) * 0.015f;
            // The radius is a fraction of the shorter screen side, clamped to 0.08–0.7 to match
            // the config range.
            float radius = Mathf.Min(w, h) * Mathf.Clamp(_warmGlowRadius.Value, 0.08f, 0.7f);
            float size = radius * 2f;

            Rect outer = new Rect(
                _playerScreenPosition.x - radius,
                _playerScreenPosition.y - radius,
                size,
                size);

            // The outer draw is orange; the inner draw, at 62% of the size, is paler and forms a
            // warm core.
            GUI.color = new Color(1f, 0.78f, 0.56f, Mathf.Clamp01(0.64f * strength * pulse));
            GUI.DrawTexture(outer, _warmGlow, ScaleMode.StretchToFill, true);

            float innerSize = size * 0.62f;
            Rect inner = new Rect(
                _playerScreenPosition.x - innerSize * 0.5f,
                _playerScreenPosition.y - innerSize * 0.5f,
                innerSize,
                innerSize);

            GUI.color = new Color(1f, 0.94f, 0.78f, Mathf.Clamp01(0.46f * strength * pulse));
            GUI.DrawTexture(inner, _warmGlow, ScaleMode.StretchToFill, true);

            GUI.color = Color.white;
        }

        private void DrawSnow(float w, float h)
        {
            if (_snowDot == null || !_snowEnabled.Value) return;

            for (int i = 0; i < _snow.Length; i++)
            {
                SnowParticle flake = _snow[i];
                // Shimmer runs from 0.24 to 1.0 on scaled time, making each flake's size and alpha
                // twinkle with its own phase.
                float shimmer = 0.62f + 0.38f * Mathf.Sin(Time.time * 2.2f + flake.Phase);
                float flakeSize = flake.Size * (0.75f + shimmer * 0.35f);
                float alpha = 0.35f + shimmer * 0.55f;

                GUI.color = new Color(0.78f, 0.93f, 1f, alpha);
                // Unlike bubbles and petals, snowflakes are placed by their top-left corner and
                // sized in raw pixels, without screen scaling.
                GUI.DrawTexture(new Rect(flake.X * w, flake.Y * h, flakeSize, flakeSize), _snowDot);
            }

            GUI.color = Color.white;
        }

        private void DrawSand(float w, float h)
        {
            if (_sandStreak == null || !_sandstormEnabled.Value || _sandOpacity.Value <= 0.001f) return;

            // Streak size scales with the shorter screen side, like the bubbles.
            float scale = Mathf.Clamp(Mathf.Min(w, h) / 720f, 0.75f, 1.8f);
            float size = _sandGrainSize.Value * scale;
            float opacity = _sandOpacity.Value;
            float time = Time.unscaledTime;

            for (int i = 0; i < _sand.Length; i++)
            {
                SandParticle grain = _sand[i];
                // Alpha combines the opacity setting, each grain's own opacity and a small shimmer
                // between 0.64 and 1.0.
                float shimmer = 0.82f + 0.18f * Mathf.Sin(time * 3.2f + grain.Phase);
                float alpha = Mathf.Clamp01(opacity * grain.Opacity * shimmer);
                // Tone moves the colour from a darker ochre at 0 to a pale sand at 1, applying the
                // same factor to all three channels.
                float red = Mathf.Lerp(0.72f, 0.96f, grain.Tone);
                float green = Mathf.Lerp(0.46f, 0.72f, grain.Tone);
                float blue = Mathf.Lerp(0.22f, 0.40f, grain.Tone);
                GUI.color = new Color(red, green, blue, alpha);

                // Worked case: Length 12 with grain size 1 and scale 1.5 gives an 18-pixel streak.
                // Height scales the same way.
                float length = grain.Length * size;
                float height = grain.Height * size;
                GUI.DrawTexture(new Rect(grain.X * w, grain.Y * h, length, height), _sandStreak);
            }

            GUI.color = Color.white;
        }


        /// <summary>
        /// Sizes and positions the window, then hands drawing to DrawSettingsWindow through
        /// GUI.Window.
        /// </summary>
        private void DrawSettingsMenu()
        {
            // The window fills the screen minus a 28-pixel margin, within 320–1180 wide and
            // 420–980 tall. Worked case: 1920x1080 gives 1180x980.
            float width = Mathf.Clamp(Screen.width - 28f, 320f, 1180f);
            float height = Mathf.Clamp(Screen.height - 28f, 420f, 980f);

            // The window is centred on first use and after any resolution change. Otherwise it
            // keeps the dragged position and only its size follows the screen.
            if (_menuRect.width <= 0f || _menuScreenWidth != Screen.width || _menuScreenHeight != Screen.height)
            {
                _menuRect = new Rect(
                    (Screen.width - width) * 0.5f,
                    (Screen.height - height) * 0.5f,
                    width,
                    height);
                _menuScreenWidth = Screen.width;
                _menuScreenHeight = Screen.height;
            }
            else
            {
                _menuRect.width = width;
                _menuRect.height = height;
                // When the window is larger than the screen, the Max keeps the clamp range valid
                // by pinning the window 8 pixels from the top-left corner.
                _menuRect.x = Mathf.Clamp(_menuRect.x, 8f, Mathf.Max(8f, Screen.width - width - 8f));
                _menuRect.y = Mathf.Clamp(_menuRect.y, 8f, Mathf.Max(8f, Screen.height - height - 8f));
            }

            // The fixed id keeps IMGUI tracking the same window across frames. The returned
            // rectangle carries any drag made this frame.
            _menuRect = GUI.Window(486215, _menuRect, DrawSettingsWindow, GUIContent.none, _windowStyle);
        }

        /// <summary>
        /// Lays out the header, tabs, hotkey bar, scrolling tab content and footer. The Begin and
        /// End layout calls must stay paired for IMGUI layout to work.
        /// </summary>
        private void DrawSettingsWindow(int windowId)
        {
            GUILayout.BeginVertical();

            GUILayout.BeginVertical(_headerStyle);
            GUILayout.BeginHorizontal();
            GUILayout.Label("FM", _logoStyle, GUILayout.Width(46f), GUILayout.Height(46f));
            GUILayout.BeginVertical();
            GUILayout.Label("BELVOTOR  /  VISUAL MOD", _eyebrowStyle);
            GUILayout.Label("FROZEN MOUNT FAY", _titleStyle);
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginVertical(GUILayout.Width(112f));
            // Computed once and reused for the header badge, the footer text and the master
            // button, so they all agree within a frame.
            bool active = _manualEnabled && _enabled.Value;
            GUILayout.Label(active ? "АКТИВЕН" : "ВЫКЛЮЧЕН", active ? _statusOnStyle : _statusOffStyle, GUILayout.Height(25f));
            GUILayout.Label("BUILD  " + PluginVersion, _mutedStyle);
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();

            GUILayout.Space(6f);
            GUILayout.BeginHorizontal();
            GUIStyle winterTab = _activeTab == SeasonTab.Winter ? _winterTabActiveStyle : _tabStyle;
            GUIStyle summerTab = _activeTab == SeasonTab.Summer ? _summerTabActiveStyle : _tabStyle;
            GUIStyle underwaterTab = _activeTab == SeasonTab.Underwater ? _underwaterTabActiveStyle : _tabStyle;
            GUIStyle japanTab = _activeTab == SeasonTab.Japan ? _japanTabActiveStyle : _tabStyle;

            if (GUILayout.Button("❄  ЗИМА", winterTab, GUILayout.Height(48f), GUILayout.ExpandWidth(true)))
            {
                // Switching tabs resets the scroll, so the new tab opens at its top.
                _activeTab = SeasonTab.Winter;
                _menuScroll = Vector2.zero;
            }

            if (GUILayout.Button("☀  ЛЕТО", summerTab, GUILayout.Height(48f), GUILayout.ExpandWidth(true)))
            {
                _activeTab = SeasonTab.Summer;
                _menuScroll = Vector2.zero;
            }

            if (GUILayout.Button("≈  ПОД ВОДОЙ", underwaterTab, GUILayout.Height(48f), GUILayout.ExpandWidth(true)))
            {
                _activeTab = SeasonTab.Underwater;
                _menuScroll = Vector2.zero;
            }

            if (GUILayout.Button("✿  ЯПОНИЯ", japanTab, GUILayout.Height(48f), GUILayout.ExpandWidth(true)))
            {
                _activeTab = SeasonTab.Japan;
                _menuScroll = Vector2.zero;
            }

            GUILayout.EndHorizontal();

            GUILayout.Space(5f);
            GUILayout.BeginHorizontal(_toolbarStyle);
            GUILayout.Label("УПРАВЛЕНИЕ", _eyebrowStyle);
            GUILayout.FlexibleSpace();
            // Shows the live bindings, including any modifiers.
            GUILayout.Label(_menuKey.Value + "   /   " + _toggleKey.Value, _valueStyle);
            if (GUILayout.Button(_showHotkeys ? "−" : "КЛАВИШИ", _smallButtonStyle, GUILayout.Width(92f), GUILayout.Height(30f)))
            {
                _showHotkeys = !_showHotkeys;
            }
            GUILayout.EndHorizontal();

            if (_showHotkeys)
            {
                GUILayout.Space(4f);
                DrawHotkeyCard();
            }

            GUILayout.Space(5f);
            // The vertical scrollbar is always shown, so the content width does not jump when a
            // tab grows taller than the window.
            _menuScroll = GUILayout.BeginScrollView(_menuScroll, false, true, GUILayout.ExpandHeight(true));

            // Any tab value other than the first three falls to the last branch.
            if (_activeTab == SeasonTab.Winter)
            {
                DrawWinterTab();
            }
            else if (_activeTab == SeasonTab.Summer)
            {
                DrawSummerTab();
            }
            else if (_activeTab == SeasonTab.Underwater)
            {
                DrawUnderwaterTab();
            }
            else
            {
                DrawJapanTab();
            }

            GUILayout.EndScrollView();

            GUILayout.Space(5f);
            GUILayout.BeginHorizontal(_toolbarStyle);
            GUILayout.BeginVertical();
            GUILayout.Label("ОБЩИЙ ПЕРЕКЛЮЧАТЕЛЬ", _eyebrowStyle);
            GUILayout.Label(active ? "Все выбранные эффекты работают" : "Эффекты выключены, настройки сохранены", _mutedStyle);
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            // Sets both switches to the opposite of "active". Worked case: if either one is off,
            // both become true.
            if (GUILayout.Button(active ? "ВЫКЛ. ВСЁ" : "ВКЛ. ВЫБРАННОЕ", _masterButtonStyle, GUILayout.Width(178f), GUILayout.Height(38f)))
            {
                _manualEnabled = !active;
                _enabled.Value = !active;
                Config.Save();
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(4f);
            GUILayout.BeginHorizontal();
            GUILayout.Label("F8  МЕНЮ     •     F9  ВСЕ ЭФФЕКТЫ", _footerStyle);
            GUILayout.FlexibleSpace();
            // Closing through the button has the same effect as the menu key: it cancels capture
            // and saves.
            if (GUILayout.Button("×", _smallButtonStyle, GUILayout.Width(28f), GUILayout.Height(24f)))
            {
                _menuOpen = false;
                _waitingForMenuKey = false;
                _waitingForToggleKey = false;
                Config.Save();
            }
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            // Only the top 78 pixels, the header, start a drag. The very wide rectangle covers any
            // window width.
            GUI.DragWindow(new Rect(0, 0, 10000f, 78f));
        }

        /// <summary>
        /// The layout picks three, two or one columns from the window width. Because the width is
        /// capped at screen − 28, three columns need a screen at least 1108 pixels wide.
        /// </summary>
        private void DrawWinterTab()
        {
            if (_menuRect.width >= 1080f)
            {
                GUILayout.BeginHorizontal();
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawColdFilterSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSnowSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawWarmGlowSection();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
            }
            else if (_menuRect.width >= 850f)
            {
                GUILayout.BeginHorizontal();
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawColdFilterSection();
                DrawSnowSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawWarmGlowSection();
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
            }
            else
            {
                DrawColdFilterSection();
                DrawSnowSection();
                DrawWarmGlowSection();
            }
        }

        /// <summary>
        /// Each section draws a heading, an enable toggle and sliders whose bounds repeat the
        /// entry's config range.
        /// </summary>
        private void DrawColdFilterSection()
        {
            DrawSectionHeading("01", "ХОЛОДНЫЙ ФИЛЬТР", "Мягкий ледяной оттенок поверх изображения");
            DrawToggleCard("Холодная цветокоррекция", "Добавляет синий тон, не перекрывая детали игры.", _coldFilterEnabled);
            // Slider bounds equal the BlueTint config range, so the slider can reach every allowed
            // value.
            DrawSliderCard("Интенсивность", "Сила холодного оттенка", _blueTint, 0f, 0.5f, "0.00");
            GUILayout.Space(10f);
        }

        private void DrawSnowSection()
        {
            DrawSectionHeading("02", "СНЕГОПАД", "Лёгкие снежинки поверх игрового мира");
            DrawToggleCard("Снег", "Включает анимированные снежинки. По умолчанию выключено.", _snowEnabled);
            // Changing this count makes Update rebuild the snow array on the next frame.
            DrawIntegerSliderCard("Количество снежинок", "Плотность снегопада — от редких хлопьев до метели", _snowflakeCount, 0, 300);
            GUILayout.Space(10f);
        }

        private void DrawWarmGlowSection()
        {
            DrawSectionHeading("03", "ТЁПЛЫЙ СВЕТ", "Небольшой световой ореол рядом с персонажем");
            DrawToggleCard("Свечение персонажа", "Включает локальный мягкий свет вокруг героя.", _warmGlowEnabled);
            DrawSliderCard("Яркость", "Сила тёплого свечения", _warmGlowStrength, 0f, 1.5f, "0.00");
            DrawSliderCard("Радиус", "Размер светового ореола", _warmGlowRadius, 0.08f, 0.7f, "0.00");
        }

        /// <summary>
        /// Same width breakpoints as the winter tab. The section order changes per layout to
        /// balance column heights.
        /// </summary>
        private void DrawSummerTab()
        {
            if (_menuRect.width >= 1080f)
            {
                GUILayout.BeginHorizontal();

                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawYellowFilterSection();
                DrawRedFilterSection();
                DrawSandstormSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawVignetteSection();
                DrawHeatHazeSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawOpticalDistortionSection();
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else if (_menuRect.width >= 850f)
            {
                GUILayout.BeginHorizontal();

                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawYellowFilterSection();
                DrawRedFilterSection();
                DrawHeatHazeSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawVignetteSection();
                DrawOpticalDistortionSection();
                DrawSandstormSection();
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else
            {
                DrawYellowFilterSection();
                DrawRedFilterSection();
                DrawVignetteSection();
                DrawHeatHazeSection();
                DrawOpticalDistortionSection();
                DrawSandstormSection();
            }
        }


        /// <summary>
        /// The underwater tab has only two layouts, switching at a window width of 850.
        /// </summary>
        private void DrawUnderwaterTab()
        {
            if (_menuRect.width >= 850f)
            {
                GUILayout.BeginHorizontal();

                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawUnderwaterBlueFilterSection();
                DrawUnderwaterPlayerLightSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawUnderwaterVignetteSection();
                DrawUnderwaterEffectSection();
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else
            {
                DrawUnderwaterBlueFilterSection();
                DrawUnderwaterVignetteSection();
                DrawUnderwaterEffectSection();
                DrawUnderwaterPlayerLightSection();
            }
        }

        /// <summary>
        /// Same three breakpoints as the other wide tabs.
        /// </summary>
        private void DrawJapanTab()
        {
            if (_menuRect.width >= 1080f)
            {
                GUILayout.BeginHorizontal();

                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSakuraFilterSection();
                DrawSakuraPetalsSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSakuraVignetteSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSakuraFirefliesSection();
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else if (_menuRect.width >= 850f)
            {
                GUILayout.BeginHorizontal();

                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSakuraFilterSection();
                DrawSakuraPetalsSection();
                GUILayout.EndVertical();

                GUILayout.Space(12f);
                GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                DrawSakuraVignetteSection();
                DrawSakuraFirefliesSection();
                GUILayout.EndVertical();

                GUILayout.EndHorizontal();
            }
            else
            {
                DrawSakuraFilterSection();
                DrawSakuraPetalsSection();
                DrawSakuraVignetteSection();
                DrawSakuraFirefliesSection();
            }
        }

        private void DrawSakuraFilterSection()
        {
            DrawSectionHeading("01", "РОЗОВЫЙ ФИЛЬТР", "Мягкий оттенок цветущей сакуры");
            DrawToggleCard("Цветовая атмосфера сакуры", "Добавляет нежный розово-персиковый тон, не перекрывая детали игры.", _sakuraFilterEnabled);
            DrawSliderCard("Интенсивность", "Сила розовой цветокоррекции", _sakuraFilterStrength, 0f, 0.45f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawSakuraPetalsSection()
        {
            DrawSectionHeading("02", "ЛЕПЕСТКИ САКУРЫ", "Лёгкий ветер несёт лепестки через экран");
            DrawToggleCard("Падающие лепестки", "Анимированные розовые и светлые лепестки с покачиванием и вращением.", _sakuraPetalsEnabled);
            // Changing this count rebuilds the petal array, which re-randomises every petal.
            DrawIntegerSliderCard("Количество лепестков", "Плотность цветопада", _sakuraPetalCount, 0, 260);
            DrawSliderCard("Скорость ветра", "Темп падения и бокового движения", _sakuraPetalSpeed, 0.1f, 2.5f, "0.00");
            DrawSliderCard("Размер лепестков", "Масштаб частиц сакуры", _sakuraPetalSize, 0.5f, 2.2f, "0.00");
            DrawSliderCard("Прозрачность", "Насколько заметны лепестки", _sakuraPetalOpacity, 0.05f, 1f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawSakuraVignetteSection()
        {
            DrawSectionHeading("03", "РОЗОВАЯ ВИНЬЕТКА", "Мягкая сливово-розовая рамка по краям");
            DrawToggleCard("Виньетка сакуры", "Затемняет края тёплым розово-сливовым оттенком.", _sakuraVignetteEnabled);
            DrawSliderCard("Сила виньетки", "Насыщенность затемнения по краям", _sakuraVignetteStrength, 0f, 1f, "0.00");
            DrawSliderCard("Размер центра", "Размер светлой области без виньетки", _sakuraVignetteRadius, 0.35f, 0.88f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawSakuraFirefliesSection()
        {
            DrawSectionHeading("04", "ХОТАРУ — СВЕТЛЯЧКИ", "Тёплые огоньки мерцают между лепестками");
            DrawToggleCard("Парящие светлячки", "Мягкие золотисто-розовые огоньки с плавным мерцанием.", _sakuraFirefliesEnabled);
            DrawIntegerSliderCard("Количество огоньков", "Плотность светлячков", _sakuraFireflyCount, 0, 48);
            DrawSliderCard("Яркость", "Сила свечения огоньков", _sakuraFireflyBrightness, 0f, 1.5f, "0.00");
            DrawSliderCard("Скорость", "Темп плавного парения", _sakuraFireflySpeed, 0.1f, 2.5f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawUnderwaterBlueFilterSection()
        {
            DrawSectionHeading("01", "СИНИЙ ПОДВОДНЫЙ ФИЛЬТР", "Холодный сине-бирюзовый оттенок глубокой воды");
            DrawToggleCard("Подводная цветокоррекция", "Добавляет водный синий тон, сохраняя читаемость игрового мира.", _underwaterBlueFilterEnabled);
            DrawSliderCard("Интенсивность", "Сила синего оттенка", _underwaterBlueFilterStrength, 0f, 0.65f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawUnderwaterVignetteSection()
        {
            DrawSectionHeading("02", "ЧЁРНАЯ ВИНЬЕТКА", "Глубокое затемнение по краям, как под толщей воды");
            DrawToggleCard("Подводная виньетка", "Затемняет углы и края отдельной чёрно-синей маской.", _underwaterVignetteEnabled);
            DrawSliderCard("Сила затемнения", "Насколько тёмными становятся края", _underwaterVignetteStrength, 0f, 1f, "0.00");
            DrawSliderCard("Размер центра", "Размер чистой области в середине экрана", _underwaterVignetteRadius, 0.35f, 0.88f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawUnderwaterEffectSection()
        {
            DrawSectionHeading("03", "ВСПЛЫВАЮЩИЕ ПУЗЫРЬКИ", "Лёгкие пузырьки с настройкой скорости, количества и мягкости");
            DrawToggleCard("Подводные пузырьки", "Добавляет всплывающие пузырьки с отдельной настройкой мягкости.", _underwaterEffectEnabled);
            DrawSliderCard("Интенсивность", "Видимость пузырьков", _underwaterEffectStrength, 0f, 1f, "0.00");
            DrawSliderCard("Скорость движения", "Скорость всплытия пузырьков", _underwaterEffectSpeed, 0.1f, 2.5f, "0.00");
            // Like the other particle counts, this reshapes the bubble array through Update's
            // length check.
            DrawIntegerSliderCard("Количество пузырьков", "Плотность всплывающих пузырьков", _underwaterBubbleCount, 0, 100);
            DrawSliderCard("Размытие пузырьков", "0 — чёткие контуры, 1 — максимально мягкие пузырьки", _underwaterBubbleBlur, 0f, 1f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawUnderwaterPlayerLightSection()
        {
            DrawSectionHeading("04", "БЕЛЫЙ СВЕТ ИГРОКА", "Мягкий белый ореол, исходящий от персонажа");
            DrawToggleCard("Белый свет от игрока", "Добавляет отдельное локальное белое свечение вокруг героя. Работает независимо от подводного фильтра и пузырьков.", _underwaterPlayerLightEnabled);
            DrawSliderCard("Яркость", "Сила белого света", _underwaterPlayerLightStrength, 0f, 1.5f, "0.00");
            DrawSliderCard("Радиус", "Размер светового ореола вокруг персонажа", _underwaterPlayerLightRadius, 0.06f, 0.5f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawYellowFilterSection()
        {
            DrawSectionHeading("01", "ЖЁЛТЫЙ ФИЛЬТР", "Мягкий золотистый оттенок летнего света");
            DrawToggleCard("Жёлтая цветокоррекция", "Добавляет тёплый жёлтый тон поверх игрового изображения.", _yellowFilterEnabled);
            DrawSliderCard("Интенсивность", "Сила жёлтого оттенка", _yellowFilterStrength, 0f, 0.5f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawRedFilterSection()
        {
            DrawSectionHeading("02", "КРАСНЫЙ ФИЛЬТР", "Насыщенный тёплый красно-янтарный тон");
            DrawToggleCard("Красная цветокоррекция", "Добавляет красный оттенок; можно использовать отдельно или вместе с жёлтым.", _redFilterEnabled);
            DrawSliderCard("Интенсивность", "Сила красного оттенка", _redFilterStrength, 0f, 0.4f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawVignetteSection()
        {
            DrawSectionHeading("03", "ВИНЬЕТКА", "Цветное затемнение по краям экрана");
            DrawToggleCard("Виньетка по краям", "Окрашивает края, оставляя центр изображения светлее.", _vignetteEnabled);
            // The colour picker sits between the enable toggle and the sliders. It writes
            // `_vignetteColor` directly.
            DrawVignetteColorSelector();
            DrawSliderCard("Сила виньетки", "Интенсивность цветного затемнения", _vignetteStrength, 0f, 1f, "0.00");
            DrawSliderCard("Размер центра", "Размер области без виньетки", _vignetteRadius, 0.35f, 0.88f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawHeatHazeSection()
        {
            DrawSectionHeading("04", "МИРАЖ / МАРЕВО", "Движущиеся волны горячего воздуха");
            DrawToggleCard("Тепловое марево", "Декоративные волны поверх изображения — без смещения пикселей.", _heatHazeEnabled);
            DrawSliderCard("Интенсивность", "Насколько заметно марево", _heatHazeStrength, 0f, 1f, "0.00");
            DrawSliderCard("Скорость волн", "Темп движения тепловых волн", _heatHazeSpeed, 0.1f, 3f, "0.00");
            DrawSliderCard("Покрытие экрана", "Высота области марева, начиная снизу", _heatHazeArea, 0.2f, 1f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawOpticalDistortionSection()
        {
            DrawSectionHeading("05", "ОПТИЧЕСКОЕ ИСКАЖЕНИЕ", "Реальное смещение пикселей кадра камеры");
            // Toggling this only changes the setting. SyncOpticalDistortionRenderer attaches or
            // enables the camera component on the next Update.
            DrawToggleCard("Искажение изображения", "Смещает детали уже отрисованного кадра. Требуется Built-in Render Pipeline.", _opticalDistortionEnabled);
            DrawSliderCard("Сила искажения", "Максимальное смещение деталей изображения", _opticalDistortionStrength, 0f, 1f, "0.00");
            DrawSliderCard("Скорость", "Темп движения оптических волн", _opticalDistortionSpeed, 0.1f, 3f, "0.00");
            DrawSliderCard("Размер волн", "Крупность и частота изгибов", _opticalDistortionWaveSize, 0.5f, 3f, "0.00");
            DrawSliderCard("Покрытие экрана", "Высота области искажения, начиная снизу", _opticalDistortionArea, 0.2f, 1f, "0.00");
            DrawSliderCard("Производительность", "Меньше значение — выше FPS, но картинка мягче", _opticalDistortionQuality, 0.25f, 0.75f, "0.00");
            GUILayout.Space(8f);
        }

        private void DrawSandstormSection()
        {
            DrawSectionHeading("06", "ПЕСЧАНАЯ МЕТЕЛЬ", "Порывы ветра несут песок и пыль через экран");
            DrawToggleCard("Песчаная буря", "Отдельные анимированные песчинки и пылевые следы. Не зависит от снега.", _sandstormEnabled);
            DrawIntegerSliderCard("Количество песка", "Плотность бури — от редких песчинок до густой метели", _sandParticleCount, 0, 600);
            DrawSliderCard("Скорость ветра", "Насколько быстро песок проносится через экран", _sandWindSpeed, 0.2f, 4f, "0.00");
            DrawSliderCard("Размер песчинок", "Длина и толщина летящих частиц", _sandGrainSize, 0.5f, 2.5f, "0.00");
            DrawSliderCard("Прозрачность", "Насколько заметны песок и пыль", _sandOpacity, 0.05f, 1f, "0.00");
        }

        private void DrawVignetteColorSelector()
        {
            GUILayout.BeginVertical(_cardStyle);
            GUILayout.Label("ЦВЕТ ВИНЬЕТКИ", _eyebrowStyle);

            // Clamped so an out-of-range stored value simply shows no highlighted button instead
            // of failing.
            int selected = Mathf.Clamp(_vignetteColor.Value, 0, 3);
            string[] labels = { "ТЁМНАЯ", "КРАСНАЯ", "ЖЁЛТАЯ", "ПЕСОЧНАЯ" };

            // A 2x2 grid where index = row·2 + column, giving 0 dark, 1 red, 2 yellow, 3 sand,
            // which matches the cases in DrawVignette.
            for (int row = 0; row < 2; row++)
            {
                GUILayout.BeginHorizontal();
                for (int column = 0; column < 2; column++)
                {
                    int index = row * 2 + column;
                    bool active = selected == index;
                    string label = (active ? "✓  " : "○  ") + labels[index];
                    // Colour styles are used only once they exist. Otherwise the selected button
                    // falls back to the plain style.
                    GUIStyle style = active && _vignetteColorStyles.Length > index
                        ? _vignetteColorStyles[index]
                        : _buttonStyle;

                    if (GUILayout.Button(label, style, GUILayout.Height(36f), GUILayout.ExpandWidth(true)))
                        _vignetteColor.Value = index;
                    if (column == 0) GUILayout.Space(6f);
                }
                GUILayout.EndHorizontal();
                if (row == 0) GUILayout.Space(6f);
            }

            GUILayout.EndVertical();
            GUILayout.Space(5f);
        }

        private void DrawHotkeyCard()
        {
            GUILayout.BeginHorizontal();
            // While a capture is pending, the bound button shows a prompt instead of the key name.
            DrawHotkeyBinding("ОТКРЫТЬ МЕНЮ", _menuKey.Value.ToString(), _waitingForMenuKey, true);
            GUILayout.Space(7f);
            DrawHotkeyBinding("ПЕРЕКЛЮЧАТЕЛЬ ЭФФЕКТОВ", _toggleKey.Value.ToString(), _waitingForToggleKey, false);
            GUILayout.EndHorizontal();
            GUILayout.Label("Нажми на клавишу и выбери новую. Esc отменяет назначение; Ctrl, Shift и Alt поддерживаются.", _mutedStyle);
        }

        private void DrawHotkeyBinding(string label, string key, bool waiting, bool menuKey)
        {
            GUILayout.BeginVertical(_cardStyle, GUILayout.ExpandWidth(true));
            GUILayout.Label(label, _eyebrowStyle);
            if (GUILayout.Button(waiting ? "НАЖМИ КЛАВИШУ…" : key, _buttonStyle, GUILayout.Height(34f), GUILayout.ExpandWidth(true)))
            {
                // A click arms exactly one capture flag and clears the other. HandleHotkeyCapture
                // then binds the next KeyDown.
                _waitingForMenuKey = menuKey;
                _waitingForToggleKey = !menuKey;
            }
            GUILayout.EndVertical();
        }
        private void DrawSectionHeading(string number, string heading, string subtitle)
        {
            GUILayout.BeginHorizontal();
            // The section number takes the accent colour of the active tab; summer uses the final
            // amber branch. GUI.color is reset right after the number, so the heading text is not
            // tinted.
            GUI.color = _activeTab == SeasonTab.Winter
                ? new Color(0.47f, 0.82f, 1f)
                : _activeTab == SeasonTab.Underwater
                    ? new Color(0.32f, 0.82f, 0.96f)
                    : _activeTab == SeasonTab.Japan
                        ? new Color(1f, 0.58f, 0.73f)
                        : new Color(1f, 0.72f, 0.38f);
            GUILayout.Label(number, _sectionNumberStyle, GUILayout.Width(30f), GUILayout.Height(28f));
            GUI.color = Color.white;
            GUILayout.BeginVertical();
            GUILayout.Label(heading, _sectionStyle);
            GUILayout.Label(subtitle, _mutedStyle);
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.Space(4f);
        }

        private void DrawToggleCard(string label, string description, ConfigEntry<bool> entry)
        {
            GUILayout.BeginVertical(_cardStyle, GUILayout.ExpandWidth(true));
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
            GUILayout.Label(label, _cardTitleStyle);
            GUILayout.Label(description, _cardDescriptionStyle);
            GUILayout.EndVertical();
            GUILayout.Space(8f);

            // The background tint applies only while the entry is on, and the previous
            // GUI.backgroundColor is restored afterwards so other controls are not affected.
            Color oldColor = GUI.backgroundColor;
            GUI.backgroundColor = entry.Value
                ? _activeTab == SeasonTab.Winter
                    ? new Color(0.7f, 0.91f, 1f)
                    : _activeTab == SeasonTab.Underwater
                        ? new Color(0.55f, 0.9f, 1f)
                        : _activeTab == SeasonTab.Japan
                            ? new Color(1f, 0.68f, 0.8f)
                            : new Color(1f, 0.78f, 0.45f)
                : Color.white;
            GUIStyle style = entry.Value ? _toggleOnStyle : _toggleOffStyle;
            if (GUILayout.Button(entry.Value ? "✓  ВКЛ" : "○  ВЫКЛ", style, GUILayout.Width(94f), GUILayout.Height(36f)))
            {
                // The entry flips in memory only, because auto-save is off.
                entry.Value = !entry.Value;
            }
            GUI.backgroundColor = oldColor;
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.Space(5f);
        }

        private void DrawSliderCard(string label, string description, ConfigEntry<float> entry, float min, float max, string format)
        {
            GUILayout.BeginVertical(_cardStyle);
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, _cardTitleStyle);
            GUILayout.FlexibleSpace();
            GUILayout.Label(entry.Value.ToString(format), _valueStyle, GUILayout.Width(54f));
            GUILayout.EndHorizontal();

            // Returns the dragged value on input events and the unchanged value otherwise.
            float value = GUILayout.HorizontalSlider(entry.Value, min, max, _sliderStyle, _sliderThumbStyle, GUILayout.Height(20f));
            // Writing back only on a real change avoids assigning the same value again on every
            // layout and repaint pass.
            if (!Mathf.Approximately(value, entry.Value)) entry.Value = value;
            GUILayout.Label(description, _cardDescriptionStyle);
            GUILayout.EndVertical();
            GUILayout.Space(4f);
        }

        private void DrawIntegerSliderCard(string label, string description, ConfigEntry<int> entry, int min, int max)
        {
            GUILayout.BeginVertical(_cardStyle);
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, _cardTitleStyle);
            GUILayout.FlexibleSpace();
            GUILayout.Label(entry.Value.ToString(), _valueStyle, GUILayout.Width(54f));
            GUILayout.EndHorizontal();

            // Slides as a float, then rounds to the nearest integer. Worked case: 94.6 becomes 95
            // snowflakes.
            int value = Mathf.RoundToInt(GUILayout.HorizontalSlider(entry.Value, min, max, _sliderStyle, _sliderThumbStyle, GUILayout.Height(20f)));
            if (value != entry.Value) entry.Value = value;
            GUILayout.Label(description, _cardDescriptionStyle);
            GUILayout.EndVertical();
            GUILayout.Space(4f);
        }

        /// <summary>
        /// Turns the next non-modifier KeyDown into a KeyboardShortcut for whichever binding is
        /// waiting. Escape cancels.
        /// </summary>
        private void HandleHotkeyCapture()
        {
            if (!_waitingForMenuKey && !_waitingForToggleKey) return;

            Event current = Event.current;
            // Only KeyDown events carry the key being bound; layout, repaint and mouse events are
            // ignored.
            if (current.type != EventType.KeyDown) return;

            if (current.keyCode == KeyCode.Escape)
            {
                _waitingForMenuKey = false;
                _waitingForToggleKey = false;
                return;
            }

            KeyCode key = current.keyCode;
            // Pressing Ctrl, Shift, Alt or Command alone keeps the capture waiting, so a
            // combination like Ctrl+K can be entered.
            if (key == KeyCode.None || IsModifierKey(key)) return;

            List<KeyCode> modifiers = new List<KeyCode>();
            // Held modifiers are recorded as left-side key codes, so a binding captured with the
            // right Ctrl is stored as LeftControl.
            if ((current.modifiers & EventModifiers.Control) != 0) modifiers.Add(KeyCode.LeftControl);
            if ((current.modifiers & EventModifiers.Shift) != 0) modifiers.Add(KeyCode.LeftShift);
            if ((current.modifiers & EventModifiers.Alt) != 0) modifiers.Add(KeyCode.LeftAlt);
            if ((current.modifiers & EventModifiers.Command) != 0) modifiers.Add(KeyCode.LeftApple);

            KeyboardShortcut shortcut = new KeyboardShortcut(key, modifiers.ToArray());
            if (_waitingForMenuKey) _menuKey.Value = shortcut;
            else _toggleKey.Value = shortcut;

            // Resolves clashes by moving the binding that was not just set. Worked cases: menu set
            // to F9 while toggle is F9 moves toggle to F10; toggle set to F8 while menu is F8
            // moves menu to F10; any other clash moves menu to F8.
            if (_menuKey.Value.MainKey == _toggleKey.Value.MainKey)
            {
                if (_waitingForMenuKey)
                {
                    KeyCode fallback = _menuKey.Value.MainKey == KeyCode.F9 ? KeyCode.F10 : KeyCode.F9;
                    _toggleKey.Value = new KeyboardShortcut(fallback);
                }
                else
                {
                    KeyCode fallback = _toggleKey.Value.MainKey == KeyCode.F8 ? KeyCode.F10 : KeyCode.F8;
                    _menuKey.Value = new KeyboardShortcut(fallback);
                }
            }

            // Capture ends after one key, and the new bindings are saved at once.
            _waitingForMenuKey = false;
            _waitingForToggleKey = false;
            Config.Save();
        }

        /// <summary>
        /// Lists both sides of Shift, Control, Alt and the Apple/Command key. These are never bound
        /// as a main key.
        /// </summary>
        private static bool IsModifierKey(KeyCode key)
        {
            return key == KeyCode.LeftShift || key == KeyCode.RightShift ||
                key == KeyCode.LeftControl || key == KeyCode.RightControl ||
                key == KeyCode.LeftAlt || key == KeyCode.RightAlt ||
                key == KeyCode.LeftApple || key == KeyCode.RightApple;
        }

        /// <summary>
        /// Builds every menu texture and style once. It returns early while the styles exist, or
        /// when no skin is available yet.
        /// </summary>
        private void EnsureUiStyles()
        {
            if (_windowStyle != null || GUI.skin == null) return;

            // Gradient panels are only 2 pixels wide because they vary only vertically and are
            // stretched across the area.
            _uiPanelTexture = CreateGradientTexture(2, 96,
                new Color(0.035f, 0.055f, 0.085f, 0.985f),
                new Color(0.055f, 0.095f, 0.140f, 0.985f));
            _uiHeaderTexture = CreateGradientTexture(2, 64,
                new Color(0.100f, 0.200f, 0.290f, 1f),
                new Color(0.065f, 0.130f, 0.200f, 1f));
            _uiCardTexture = CreateGradientTexture(2, 48,
                new Color(0.105f, 0.160f, 0.220f, 0.99f),
                new Color(0.075f, 0.120f, 0.180f, 0.99f));
            _uiToolbarTexture = CreateGradientTexture(2, 32,
                new Color(0.075f, 0.130f, 0.190f, 0.99f),
                new Color(0.060f, 0.105f, 0.160f, 0.99f));
            _uiLineTexture = CreateSolidTexture(new Color(0.28f, 0.57f, 0.70f, 0.75f));
            // Tabs and buttons use rounded textures whose corner radius is baked into the alpha.
            _uiTabIdleTexture = CreateRoundedGradientTexture(128, 48,
                new Color(0.105f, 0.160f, 0.220f, 1f),
                new Color(0.075f, 0.120f, 0.170f, 1f), 12);
            _uiWinterTabTexture = CreateRoundedGradientTexture(128, 48,
                new Color(0.150f, 0.400f, 0.550f, 1f),
                new Color(0.080f, 0.220f, 0.330f, 1f), 12);
            _uiSummerTabTexture = CreateRoundedGradientTexture(128, 48,
                new Color(0.550f, 0.360f, 0.180f, 1f),
                new Color(0.300f, 0.190f, 0.100f, 1f), 12);
            _uiUnderwaterTabTexture = CreateRoundedGradientTexture(128, 48,
                new Color(0.120f, 0.480f, 0.620f, 1f),
                new Color(0.055f, 0.220f, 0.340f, 1f), 12);
            _uiJapanTabTexture = CreateRoundedGradientTexture(128, 48,
                new Color(0.760f, 0.300f, 0.480f, 1f),
                new Color(0.380f, 0.120f, 0.250f, 1f), 12);

            _uiButtonTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.190f, 0.300f, 0.390f, 1f),
                new Color(0.100f, 0.170f, 0.240f, 1f), 10);
            _uiButtonHoverTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.280f, 0.460f, 0.570f, 1f),
                new Color(0.140f, 0.260f, 0.350f, 1f), 10);
            _uiButtonPressedTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.110f, 0.220f, 0.300f, 1f),
                new Color(0.060f, 0.120f, 0.180f, 1f), 10);
            _uiToggleOnTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.250f, 0.640f, 0.710f, 1f),
                new Color(0.100f, 0.340f, 0.440f, 1f), 10);
            _uiToggleHoverTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.330f, 0.730f, 0.760f, 1f),
                new Color(0.140f, 0.420f, 0.510f, 1f), 10);
            _uiToggleOffTexture = CreateRoundedGradientTexture(96, 40,
                new Color(0.150f, 0.230f, 0.300f, 1f),
                new Color(0.065f, 0.110f, 0.160f, 1f), 10);
            _uiSliderTrackTexture = CreateSolidTexture(new Color(0.045f, 0.075f, 0.105f, 1f));
            _uiSliderThumbTexture = CreateRoundedGradientTexture(24, 24,
                new Color(0.900f, 0.980f, 1f, 1f),
                new Color(0.340f, 0.700f, 0.860f, 1f), 12);

            // Every style is copied from the active skin and then overridden, so fonts and
            // behaviour not set here come from the game's skin. The 12-pixel border keeps the
            // panel's edges from stretching.
            _windowStyle = new GUIStyle(GUI.skin.window);
            _windowStyle.normal.background = _uiPanelTexture;
            _windowStyle.normal.textColor = new Color(0.900f, 0.960f, 1f);
            _windowStyle.padding = new RectOffset(11, 11, 10, 10);
            _windowStyle.border = new RectOffset(12, 12, 12, 12);

            _headerStyle = new GUIStyle(GUI.skin.box);
            _headerStyle.normal.background = _uiHeaderTexture;
            _headerStyle.padding = new RectOffset(9, 9, 7, 7);
            _headerStyle.margin = new RectOffset(0, 0, 0, 0);

            _toolbarStyle = new GUIStyle(GUI.skin.box);
            _toolbarStyle.normal.background = _uiToolbarTexture;
            _toolbarStyle.padding = new RectOffset(8, 8, 5, 5);
            _toolbarStyle.margin = new RectOffset(0, 0, 1, 1);

            _cardStyle = new GUIStyle(GUI.skin.box);
            _cardStyle.normal.background = _uiCardTexture;
            _cardStyle.normal.textColor = new Color(0.90f, 0.95f, 1f);
            _cardStyle.padding = new RectOffset(9, 9, 7, 7);
            _cardStyle.margin = new RectOffset(0, 0, 2, 2);

            _titleStyle = new GUIStyle(GUI.skin.label);
            _titleStyle.fontSize = 20;
            _titleStyle.fontStyle = FontStyle.Bold;
            _titleStyle.normal.textColor = new Color(0.910f, 0.970f, 1f);

            _eyebrowStyle = new GUIStyle(GUI.skin.label);
            _eyebrowStyle.fontSize = 9;
            _eyebrowStyle.fontStyle = FontStyle.Bold;
            _eyebrowStyle.normal.textColor = new Color(0.550f, 0.760f, 0.860f);

            _logoStyle = new GUIStyle(GUI.skin.box);
            _logoStyle.normal.background = _uiToggleOnTexture;
            _logoStyle.normal.textColor = Color.white;
            _logoStyle.fontSize = 19;
            _logoStyle.fontStyle = FontStyle.Bold;
            _logoStyle.alignment = TextAnchor.MiddleCenter;
            _logoStyle.padding = new RectOffset(4, 4, 4, 4);

            _badgeStyle = new GUIStyle(GUI.skin.label);
            _badgeStyle.fontSize = 10;
            _badgeStyle.fontStyle = FontStyle.Bold;
            _badgeStyle.alignment = TextAnchor.MiddleCenter;
            _badgeStyle.normal.textColor = new Color(0.880f, 0.950f, 1f);

            // The status styles copy the badge style and change only the text colour.
            _statusOnStyle = new GUIStyle(_badgeStyle);
            _statusOnStyle.normal.textColor = new Color(0.640f, 0.960f, 0.770f);

            _statusOffStyle = new GUIStyle(_badgeStyle);
            _statusOffStyle.normal.textColor = new Color(0.700f, 0.770f, 0.840f);

            _sectionStyle = new GUIStyle(GUI.skin.label);
            _sectionStyle.fontSize = 13;
            _sectionStyle.fontStyle = FontStyle.Bold;
            _sectionStyle.normal.textColor = new Color(0.840f, 0.930f, 1f);

            _sectionNumberStyle = new GUIStyle(GUI.skin.label);
            _sectionNumberStyle.fontSize = 18;
            _sectionNumberStyle.fontStyle = FontStyle.Bold;
            _sectionNumberStyle.alignment = TextAnchor.MiddleCenter;
            _sectionNumberStyle.normal.textColor = new Color(0.500f, 0.820f, 0.960f);

            _cardTitleStyle = new GUIStyle(GUI.skin.label);
            _cardTitleStyle.fontSize = 12;
            _cardTitleStyle.fontStyle = FontStyle.Bold;
            _cardTitleStyle.normal.textColor = new Color(0.91f, 0.96f, 1f);

            _cardDescriptionStyle = new GUIStyle(GUI.skin.label);
            _cardDescriptionStyle.fontSize = 10;
            _cardDescriptionStyle.wordWrap = true;
            _cardDescriptionStyle.normal.textColor = new Color(0.620f, 0.730f, 0.810f);

            _bodyStyle = new GUIStyle(GUI.skin.label);
            _bodyStyle.fontSize = 12;
            _bodyStyle.fontStyle = FontStyle.Bold;
            _bodyStyle.normal.textColor = new Color(0.90f, 0.96f, 1f);

            _mutedStyle = new GUIStyle(GUI.skin.label);
            _mutedStyle.fontSize = 9;
            _mutedStyle.wordWrap = true;
            _mutedStyle.normal.textColor = new Color(0.610f, 0.730f, 0.810f);

            _valueStyle = new GUIStyle(GUI.skin.label);
            _valueStyle.fontSize = 12;
            _valueStyle.fontStyle = FontStyle.Bold;
            _valueStyle.alignment = TextAnchor.MiddleRight;
            _valueStyle.normal.textColor = new Color(0.66f, 0.88f, 1f);

            _buttonStyle = new GUIStyle(GUI.skin.button);
            _buttonStyle.fontSize = 11;
            _buttonStyle.fontStyle = FontStyle.Bold;
            _buttonStyle.alignment = TextAnchor.MiddleCenter;
            _buttonStyle.normal.background = _uiButtonTexture;
            _buttonStyle.hover.background = _uiButtonHoverTexture;
            _buttonStyle.active.background = _uiButtonPressedTexture;
            _buttonStyle.focused.background = _uiButtonHoverTexture;
            _buttonStyle.normal.textColor = new Color(0.880f, 0.950f, 1f);
            _buttonStyle.hover.textColor = Color.white;
            _buttonStyle.padding = new RectOffset(12, 12, 7, 7);
            _buttonStyle.border = new RectOffset(10, 10, 10, 10);

            // Derived button styles copy `_buttonStyle`, inheriting its textures, so they must be
            // built after it.
            _smallButtonStyle = new GUIStyle(_buttonStyle);
            _smallButtonStyle.fontSize = 10;
            _smallButtonStyle.padding = new RectOffset(7, 7, 4, 4);

            _toggleOnStyle = new GUIStyle(_buttonStyle);
            _toggleOnStyle.normal.background = _uiToggleOnTexture;
            _toggleOnStyle.hover.background = _uiToggleHoverTexture;
            _toggleOnStyle.active.background = _uiToggleOnTexture;
            _toggleOnStyle.normal.textColor = Color.white;
            _toggleOnStyle.hover.textColor = Color.white;

            _toggleOffStyle = new GUIStyle(_buttonStyle);
            _toggleOffStyle.normal.background = _uiToggleOffTexture;
            _toggleOffStyle.hover.background = _uiButtonHoverTexture;
            _toggleOffStyle.active.background = _uiButtonPressedTexture;
            _toggleOffStyle.normal.textColor = new Color(0.73f, 0.82f, 0.89f);

            // Colour order must match the selector labels and the DrawVignette cases.
            Color[] vignetteButtonColors =
            {
                new Color(0.28f, 0.36f, 0.45f, 1f),
                new Color(0.73f, 0.24f, 0.20f, 1f),
                new Color(0.82f, 0.59f, 0.20f, 1f),
                new Color(0.67f, 0.48f, 0.29f, 1f)
            };
            _uiVignetteColorTextures = new Texture2D[vignetteButtonColors.Length];
            _vignetteColorStyles = new GUIStyle[vignetteButtonColors.Length];
            for (int i = 0; i < vignetteButtonColors.Length; i++)
            {
                // Each button texture runs from a 10%-lightened top to a 28%-darkened bottom of
                // its base colour.
                Color top = Color.Lerp(vignetteButtonColors[i], Color.white, 0.10f);
                Color bottom = Color.Lerp(vignetteButtonColors[i], Color.black, 0.28f);
                Texture2D texture = CreateRoundedGradientTexture(96, 40, top, bottom, 10);
                _uiVignetteColorTextures[i] = texture;

                GUIStyle style = new GUIStyle(_buttonStyle);
                style.normal.background = texture;
                style.hover.background = texture;
                style.active.background = texture;
                style.normal.textColor = Color.white;
                style.hover.textColor = Color.white;
                style.fontSize = 10;
                // A fixed height keeps the colour buttons the same size as the 36-pixel layout
                // request.
                style.fixedHeight = 36f;
                style.border = new RectOffset(10, 10, 10, 10);
                _vignetteColorStyles[i] = style;
            }

            _masterButtonStyle = new GUIStyle(_buttonStyle);
            _masterButtonStyle.fontSize = 11;
            _masterButtonStyle.normal.background = _uiToggleOnTexture;

            _footerStyle = new GUIStyle(GUI.skin.label);
            _footerStyle.fontSize = 9;
            _footerStyle.normal.textColor = new Color(0.470f, 0.610f, 0.700f);

            _lineStyle = new GUIStyle(GUI.skin.box);
            _lineStyle.normal.background = _uiLineTexture;
            _lineStyle.margin = new RectOffset(0, 0, 5, 5);

            // The tab style is built from the skin button, not `_buttonStyle`, so idle tabs have
            // their own texture and left-aligned text.
            _tabStyle = new GUIStyle(GUI.skin.button);
            _tabStyle.fontSize = 11;
            _tabStyle.fontStyle = FontStyle.Bold;
            _tabStyle.alignment = TextAnchor.MiddleLeft;
            _tabStyle.wordWrap = true;
            _tabStyle.padding = new RectOffset(14, 10, 8, 8);
            _tabStyle.normal.background = _uiTabIdleTexture;
            _tabStyle.hover.background = _uiButtonHoverTexture;
            _tabStyle.normal.textColor = new Color(0.670f, 0.780f, 0.850f);
            _tabStyle.hover.textColor = Color.white;

            _winterTabActiveStyle = new GUIStyle(_tabStyle);
            _winterTabActiveStyle.normal.background = _uiWinterTabTexture;
            _winterTabActiveStyle.hover.background = _uiWinterTabTexture;
            _winterTabActiveStyle.active.background = _uiWinterTabTexture;
            _winterTabActiveStyle.normal.textColor = new Color(0.91f, 0.98f, 1f);

            _summerTabActiveStyle = new GUIStyle(_tabStyle);
            _summerTabActiveStyle.normal.background = _uiSummerTabTexture;
            _summerTabActiveStyle.hover.background = _uiSummerTabTexture;
            _summerTabActiveStyle.active.background = _uiSummerTabTexture;
            _summerTabActiveStyle.normal.textColor = new Color(1f, 0.94f, 0.82f);

            _underwaterTabActiveStyle = new GUIStyle(_tabStyle);
            _underwaterTabActiveStyle.normal.background = _uiUnderwaterTabTexture;
            _underwaterTabActiveStyle.hover.background = _uiUnderwaterTabTexture;
            _underwaterTabActiveStyle.active.background = _uiUnderwaterTabTexture;
            _underwaterTabActiveStyle.normal.textColor = new Color(0.88f, 0.97f, 1f);

            _japanTabActiveStyle = new GUIStyle(_tabStyle);
            _japanTabActiveStyle.normal.background = _uiJapanTabTexture;
            _japanTabActiveStyle.hover.background = _uiJapanTabTexture;
            _japanTabActiveStyle.active.background = _uiJapanTabTexture;
            _japanTabActiveStyle.normal.textColor = new Color(1f, 0.92f, 0.95f);

            _sliderStyle = new GUIStyle(GUI.skin.horizontalSlider);
            _sliderStyle.normal.background = _uiSliderTrackTexture;
            _sliderStyle.fixedHeight = 6f;
            _sliderStyle.margin = new RectOffset(0, 0, 8, 7);

            // A fixed 15x15 thumb on a 6-pixel track gives the slider its compact look.
            _sliderThumbStyle = new GUIStyle(GUI.skin.horizontalSliderThumb);
            _sliderThumbStyle.normal.background = _uiSliderThumbTexture;
            _sliderThumbStyle.hover.background = _uiSliderThumbTexture;
            _sliderThumbStyle.active.background = _uiSliderThumbTexture;
            _sliderThumbStyle.fixedWidth = 15f;
            _sliderThumbStyle.fixedHeight = 15f;
            _sliderThumbStyle.border = new RectOffset(3, 3, 3, 3);
        }

        private Texture2D CreateSolidTexture(Color color)
        {
            // A 1x1 single-colour texture, stretched wherever it is drawn.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixel(0, 0, color);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Fills each row with one colour, interpolated from bottom to top.
        /// </summary>
        private Texture2D CreateGradientTexture(int width, int height, Color top, Color bottom)
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                // Texture row 0 is the bottom, so t = 0 gives the bottom colour. Worked case:
                // height 96 puts the top colour on row 95.
                float t = height <= 1 ? 0f : y / (float)(height - 1);
                Color rowColor = Color.Lerp(bottom, top, t);
                for (int x = 0; x < width; x++) pixels[y * width + x] = rowColor;
            }

            texture.SetPixels(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Multiplies a vertical gradient by the alpha of a rounded rectangle computed with a
        /// signed distance, anti-aliased over about one pixel.
        /// </summary>
        private Texture2D CreateRoundedGradientTexture(int width, int height, Color top, Color bottom, int cornerRadius)
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;

            // The radius is held between 1 and half the shorter side, so opposite corners never
            // overlap.
            int radius = Mathf.Clamp(cornerRadius, 1, Mathf.Min(width, height) / 2);
            Color32[] pixels = new Color32[width * height];

            for (int y = 0; y < height; y++)
            {
                float t = height <= 1 ? 0f : y / (float)(height - 1);
                Color rowColor = Color.Lerp(bottom, top, t);

                for (int x = 0; x < width; x++)
                {
                    float px = x + 0.5f;
                    float py = y + 0.5f;
                    // dx and dy measure how far a pixel centre lies beyond the inner rectangle,
                    // that is, the shape shrunk by the radius. Outside that rectangle the
                    // Euclidean distance applies, inside the larger negative component does.
                    float dx = Mathf.Abs(px - width * 0.5f) - (width * 0.5f - radius);
                    float dy = Mathf.Abs(py - height * 0.5f) - (height * 0.5f - radius);
                    float outsideX = Mathf.Max(0f, dx);
                    float outsideY = Mathf.Max(0f, dy);
                    float outsideDistance = Mathf.Sqrt(outsideX * outsideX + outsideY * outsideY);
                    float insideDistance = Mathf.Min(Mathf.Max(dx, dy), 0f);
                    float distance = outsideDistance + insideDistance - radius;
                    // Subtracting the radius gives the distance to the rounded edge. Worked case:
                    // corner pixel (0,0) of a 96x40 texture with radius 10 has dx = dy = 9.5,
                    // distance ≈ 3.43, so alpha is 0.
                    float alpha = 1f - Mathf.Clamp01(distance + 0.5f);
                    Color color = rowColor;
                    // Multiplies rather than replaces, so gradient colours that already have
                    // partial alpha keep it.
                    color.a *= alpha;
                    pixels[y * width + x] = color;
                }
            }

            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// −1 is a sentinel that never matches a valid radius, which forces the first draw to bake
        /// the mask.
        /// </summary>
        private float _builtVignetteRadius = -1f;

        /// <summary>
        /// Allocates the 256x256 summer vignette mask and bakes it at the current radius setting.
        /// </summary>
        private void CreateVignetteTexture()
        {
            _vignetteTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false);
            _vignetteTexture.filterMode = FilterMode.Bilinear;
            _vignetteTexture.wrapMode = TextureWrapMode.Clamp;
            RebuildVignetteTexture(_vignetteRadius.Value);
        }

        /// <summary>
        /// Bakes a radial alpha mask that is clear inside `innerRadius` and rises smoothly toward
        /// the corners, where it peaks at 0.88.
        /// </summary>
        private void RebuildVignetteTexture(float innerRadius)
        {
            if (_vignetteTexture == null) return;

            innerRadius = Mathf.Clamp(innerRadius, 0.35f, 0.88f);
            Color32[] pixels = new Color32[256 * 256];
            // The range from the inner radius to the corner. The floor of 0.001 guards the
            // division below.
            float range = Mathf.Max(0.001f, 1f - innerRadius);

            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    float u = (x + 0.5f) / 256f * 2f - 1f;
                    float v = (y + 0.5f) / 256f * 2f - 1f;
                    // Dividing by √2 (multiplying by 0.7071) maps the corners to 1 and the edge
                    // midpoints to about 0.707.
                    float normalized = Mathf.Sqrt(u * u + v * v) * 0.70710678f;
                    float t = Mathf.Clamp01((normalized - innerRadius) / range);
                    // Smoothstep eases both ends of the fade. Worked case: radius 0.48 at an edge
                    // midpoint gives t ≈ 0.437 → 0.406 → alpha ≈ 0.357.
                    t = t * t * (3f - 2f * t);
                    float alpha = t * 0.88f;
                    // Pixels are white with alpha only, so the colour is applied later through
                    // GUI.color.
                    pixels[y * 256 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _vignetteTexture.SetPixels32(pixels);
            _vignetteTexture.Apply();
            // Records the baked radius so DrawVignette rebuilds only after a real change.
            _builtVignetteRadius = innerRadius;
        }

        private float _builtSakuraVignetteRadius = -1f;

        private void CreateSakuraVignetteTexture()
        {
            // The texture is kept out of the scene and not saved with it. It is freed explicitly
            // in DestroyTextures.
            _sakuraVignetteTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false)
            {
                name = "FMF Sakura Plum Vignette",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };
            RebuildSakuraVignetteTexture(_sakuraVignetteRadius.Value);
        }

        /// <summary>
        /// Same bake as the summer vignette, with a peak alpha of 0.90.
        /// </summary>
        private void RebuildSakuraVignetteTexture(float innerRadius)
        {
            if (_sakuraVignetteTexture == null) return;

            innerRadius = Mathf.Clamp(innerRadius, 0.35f, 0.88f);
            Color32[] pixels = new Color32[256 * 256];
            float range = Mathf.Max(0.001f, 1f - innerRadius);

            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    float u = (x + 0.5f) / 256f * 2f - 1f;
                    float v = (y + 0.5f) / 256f * 2f - 1f;
                    float normalized = Mathf.Sqrt(u * u + v * v) * 0.70710678f;
                    float t = Mathf.Clamp01((normalized - innerRadius) / range);
                    t = t * t * (3f - 2f * t);
                    float alpha = t * 0.90f;
                    pixels[y * 256 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _sakuraVignetteTexture.SetPixels32(pixels);
            // Apply(false, false) keeps the texture CPU-readable, which later rebuilds need in
            // order to rewrite its pixels.
            _sakuraVignetteTexture.Apply(false, false);
            _builtSakuraVignetteRadius = innerRadius;
        }

        private float _builtUnderwaterVignetteRadius = -1f;

        private void CreateUnderwaterVignetteTexture()
        {
            _underwaterVignetteTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false)
            {
                name = "FMF Underwater Black Vignette",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };
            RebuildUnderwaterVignetteTexture(_underwaterVignetteRadius.Value);
        }

        /// <summary>
        /// Same bake again, with a peak alpha of 0.92 for the black underwater edges.
        /// </summary>
        private void RebuildUnderwaterVignetteTexture(float innerRadius)
        {
            if (_underwaterVignetteTexture == null) return;

            innerRadius = Mathf.Clamp(innerRadius, 0.35f, 0.88f);
            Color32[] pixels = new Color32[256 * 256];
            float range = Mathf.Max(0.001f, 1f - innerRadius);

            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    float u = (x + 0.5f) / 256f * 2f - 1f;
                    float v = (y + 0.5f) / 256f * 2f - 1f;
                    float normalized = Mathf.Sqrt(u * u + v * v) * 0.70710678f;
                    float t = Mathf.Clamp01((normalized - innerRadius) / range);
                    t = t * t * (3f - 2f * t);
                    float alpha = t * 0.92f;
                    pixels[y * 256 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _underwaterVignetteTexture.SetPixels32(pixels);
            _underwaterVignetteTexture.Apply(false, false);
            _builtUnderwaterVignetteRadius = innerRadius;
        }

        /// <summary>
        /// Builds the 24x24 bubble ring, then derives the soft version from the same pixels.
        /// </summary>
        private void CreateBubbleTextures()
        {
            _bubbleTexture = new Texture2D(24, 24, TextureFormat.RGBA32, false)
            {
                name = "FMF Underwater Bubble Ring",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };

            Color32[] pixels = new Color32[24 * 24];
            for (int y = 0; y < 24; y++)
            {
                for (int x = 0; x < 24; x++)
                {
                    float u = (x + 0.5f) / 24f * 2f - 1f;
                    float v = (y + 0.5f) / 24f * 2f - 1f;
                    float distance = Mathf.Sqrt(u * u + v * v);
                    // A Gaussian ring centred at radius 0.72, about 0.105 wide, peaking at 0.78
                    // alpha.
                    float ring = Mathf.Exp(-Mathf.Pow((distance - 0.72f) / 0.105f, 2f)) * 0.78f;
                    // An elliptical highlight at the upper left, where +v is up in texture space,
                    // peaking at 0.52. Where it overlaps the ring, the sum is clamped to 1.
                    float highlight = Mathf.Exp(-Mathf.Pow((u + 0.34f) / 0.20f, 2f) - Mathf.Pow((v - 0.34f) / 0.28f, 2f)) * 0.52f;
                    float alpha = Mathf.Clamp01(ring + highlight);
                    pixels[y * 24 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _bubbleTexture.SetPixels32(pixels);
            // The ring texture becomes GPU-only because it is never rewritten. The managed pixel
            // array is still usable for the blur.
            _bubbleTexture.Apply(false, true);
            _bubbleBlurTexture = CreateBlurredBubbleTexture(pixels, 24);
        }

        /// <summary>
        /// Blurs only the alpha with a 5x5 binomial kernel, then rescales so the blurred peak
        /// matches the source peak.
        /// </summary>
        private Texture2D CreateBlurredBubbleTexture(Color32[] sourcePixels, int size)
        {
            // Weights 1-4-6-4-1 sum to 16 per axis, so the 2D weights sum to 256, which is the
            // divisor below.
            int[] kernel = { 1, 4, 6, 4, 1 };
            Color32[] blurred = new Color32[sourcePixels.Length];
            // Both maxima start at 1, so the scale ratio can never divide by zero.
            int sourceMaxAlpha = 1;
            int blurredMaxAlpha = 1;

            for (int i = 0; i < sourcePixels.Length; i++)
                sourceMaxAlpha = Math.Max(sourceMaxAlpha, sourcePixels[i].a);

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    int weightedAlpha = 0;
                    for (int ky = -2; ky <= 2; ky++)
                    {
                        // Samples outside the texture are clamped to the edge pixels.
                        int sampleY = Mathf.Clamp(y + ky, 0, size - 1);
                        int weightY = kernel[ky + 2];
                        for (int kx = -2; kx <= 2; kx++)
                        {
                            int sampleX = Mathf.Clamp(x + kx, 0, size - 1);
                            int weight = weightY * kernel[kx + 2];
                            weightedAlpha += sourcePixels[sampleY * size + sampleX].a * weight;
                        }
                    }

                    byte alpha = (byte)Mathf.Clamp(Mathf.RoundToInt(weightedAlpha / 256f), 0, 255);
                    blurred[y * size + x] = new Color32(255, 255, 255, alpha);
                    blurredMaxAlpha = Math.Max(blurredMaxAlpha, alpha);
                }
            }

            // The blur spreads a fraction of the source intensity. Restore the
            // original maximum brightness while retaining the soft edges.
            float brightnessScale = sourceMaxAlpha / (float)blurredMaxAlpha;
            for (int i = 0; i < blurred.Length; i++)
            {
                byte alpha = (byte)Mathf.Clamp(Mathf.RoundToInt(blurred[i].a * brightnessScale), 0, 255);
                blurred[i] = new Color32(255, 255, 255, alpha);
            }

            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                name = "FMF Underwater Bubble Soft Blur",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };
            texture.SetPixels32(blurred);
            texture.Apply(false, true);
            return texture;
        }

        /// <summary>
        /// Bakes a 512x256 tiling pattern of thin, wavy horizontal ribbons used by DrawHeatHaze.
        /// </summary>
        private void CreateHeatHazeTexture()
        {
            _heatHazeTexture = new Texture2D(512, 256, TextureFormat.RGBA32, false);
            _heatHazeTexture.filterMode = FilterMode.Bilinear;
            // Repeat wrapping is required because DrawHeatHaze scrolls the UVs without bound.
            _heatHazeTexture.wrapMode = TextureWrapMode.Repeat;

            Color32[] pixels = new Color32[512 * 256];
            for (int y = 0; y < 256; y++)
            {
                float v = y / 255f;
                for (int x = 0; x < 512; x++)
                {
                    float u = x / 511f;
                    // The nested sines warp a horizontal cosine, so the ribbons meander instead of
                    // running straight.
                    float waves = Mathf.Cos(v * 42f + Mathf.Sin(u * 12f + v * 5f) * 1.35f + Mathf.Sin(u * 29f - v * 8f) * 0.38f);
                    // Raising to the 15th power keeps only the crests, turning broad waves into
                    // narrow ribbons.
                    float heatRibbons = Mathf.Pow(Mathf.Clamp01((waves + 1f) * 0.5f), 15f);
                    float slowBands = Mathf.Pow(Mathf.Clamp01((Mathf.Cos(v * 23f + Mathf.Sin(u * 8f - v * 6f) * 1.1f) + 1f) * 0.5f), 19f);
                    // Fades the left and right eighth of the texture. Worked case: u = 0.0625
                    // gives 0.5, which smoothstep also maps to 0.5.
                    float edgeFade = Mathf.Clamp01(Mathf.Min(u, 1f - u) * 8f);
                    edgeFade = edgeFade * edgeFade * (3f - 2f * edgeFade);
                    // Dims the top and bottom rows to 72% and leaves the middle at full strength.
                    float vignetteFade = 0.72f + 0.28f * Mathf.Sin(v * Mathf.PI);
                    float alpha = Mathf.Clamp01((heatRibbons * 0.40f + slowBands * 0.22f) * edgeFade * vignetteFade);
                    pixels[y * 512 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _heatHazeTexture.SetPixels32(pixels);
            _heatHazeTexture.Apply();
        }

        /// <summary>
        /// Builds the petal and firefly-glow textures, then the sakura vignette mask.
        /// </summary>
        private void CreateSakuraTextures()
        {
            _sakuraPetalTexture = new Texture2D(40, 48, TextureFormat.RGBA32, false)
            {
                name = "FMF Sakura Petal",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };

            Color32[] petalPixels = new Color32[40 * 48];
            for (int y = 0; y < 48; y++)
            {
                for (int x = 0; x < 40; x++)
                {
                    float u = (x + 0.5f) / 40f * 2f - 1f;
                    float v = (y + 0.5f) / 48f * 2f - 1f;
                    // The petal is 1.2 wide at the bottom (v = −1) and narrows to 0.8 at the top,
                    // giving a teardrop outline.
                    float width = 0.8f + 0.2f * (1f - v);
                    float shape = u * u / (width * width) + v * v * 0.92f;
                    // Multiplying by 13 gives a narrow soft edge before smoothstep.
                    float interior = Mathf.Clamp01((1f - shape) * 13f);
                    interior = interior * interior * (3f - 2f * interior);
                    // A small notch at bottom centre (v ≈ −0.91) cuts into the petal's alpha.
                    float notch = Mathf.Exp(-Mathf.Pow(u / 0.18f, 2f) - Mathf.Pow((v + 0.91f) / 0.12f, 2f)) * 0.42f;
                    // A slightly slanted bright centre line that fades toward the tips and
                    // lightens the colour.
                    float vein = Mathf.Exp(-Mathf.Pow((u - 0.08f * v) / 0.055f, 2f)) * Mathf.Clamp01(1f - Mathf.Abs(v) * 0.82f);
                    float alpha = Mathf.Clamp01(interior - notch * interior * 0.7f);
                    Color color = Color.Lerp(
                        new Color(1f, 0.48f, 0.67f),
                        new Color(1f, 0.91f, 0.94f),
                        Mathf.Clamp01(0.42f + 0.24f * (1f - v) + vein * 0.38f));
                    // Adds a faint pink toward the centre line, up to 18%.
                    color = Color.Lerp(color, new Color(1f, 0.64f, 0.78f), Mathf.Clamp01(1f - Mathf.Abs(u) * 0.9f) * 0.18f);
                    color.a = alpha;
                    // Color converts implicitly to Color32 when stored.
                    petalPixels[y * 40 + x] = color;
                }
            }
            _sakuraPetalTexture.SetPixels32(petalPixels);
            _sakuraPetalTexture.Apply(false, true);

            _sakuraGlowTexture = new Texture2D(64, 64, TextureFormat.RGBA32, false)
            {
                name = "FMF Sakura Hotaru Glow",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };

            Color32[] glowPixels = new Color32[64 * 64];
            for (int y = 0; y < 64; y++)
            {
                for (int x = 0; x < 64; x++)
                {
                    float u = (x + 0.5f) / 64f * 2f - 1f;
                    float v = (y + 0.5f) / 64f * 2f - 1f;
                    float distance = Mathf.Sqrt(u * u + v * v);
                    // A wide faint halo plus a tight bright core, summed and clamped.
                    float halo = Mathf.Exp(-distance * distance * 5.5f) * 0.72f;
                    float core = Mathf.Exp(-distance * distance * 34f) * 0.28f;
                    float alpha = Mathf.Clamp01(halo + core);
                    glowPixels[y * 64 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _sakuraGlowTexture.SetPixels32(glowPixels);
            _sakuraGlowTexture.Apply(false, true);
            // The sakura vignette needs `_sakuraVignetteRadius`, which is already bound by the
            // time Awake calls this.
            CreateSakuraVignetteTexture();
        }

        /// <summary>
        /// Creates every effect texture. Awake calls it after all settings are bound, because the
        /// vignette builders read their radius entries.
        /// </summary>
        private void CreateTextures()
        {
            _white = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            _white.SetPixel(0, 0, Color.white);
            _white.Apply();

            _snowDot = new Texture2D(16, 16, TextureFormat.RGBA32, false);

            for (int y = 0; y < 16; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    // Distances are measured from the centre (7.5, 7.5) in units of the 7.5-pixel
                    // radius.
                    float dx = (x - 7.5f) / 7.5f;
                    float dy = (y - 7.5f) / 7.5f;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy);
                    // Alpha stays at 1 out to two thirds of the radius, then falls to 0 at the
                    // edge.
                    float alpha = Mathf.Clamp01((1f - distance) * 3f);
                    _snowDot.SetPixel(x, y, new Color(1f, 1f, 1f, alpha));
                }
            }

            _snowDot.Apply();

            _sandStreak = new Texture2D(32, 12, TextureFormat.RGBA32, false)
            {
                name = "FMF Sandstorm Streak",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };

            Color32[] sandPixels = new Color32[32 * 12];
            for (int y = 0; y < 12; y++)
            {
                for (int x = 0; x < 32; x++)
                {
                    float u = (x + 0.5f) / 32f;
                    float v = (y + 0.5f) / 12f;
                    // The streak runs diagonally from high on the left (v = 0.78) to low on the
                    // right (v = 0.22).
                    float trail = Mathf.Lerp(0.78f, 0.22f, u);
                    // The band extends 0.25 on each side of that line, thinning linearly.
                    float thickness = Mathf.Clamp01(1f - Mathf.Abs(v - trail) / 0.25f);
                    // The first and last seventh of the width fade out, which softens the ends.
                    float edge = Mathf.SmoothStep(0f, 1f, Mathf.Min(u * 7f, (1f - u) * 7f));
                    float alpha = Mathf.Pow(thickness, 1.45f) * edge * 0.92f;
                    sandPixels[y * 32 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(alpha * 255f));
                }
            }

            _sandStreak.SetPixels32(sandPixels);
            _sandStreak.Apply(false, true);

            _warmGlow = new Texture2D(256, 256, TextureFormat.RGBA32, false);
            _warmGlow.filterMode = FilterMode.Bilinear;
            _warmGlow.wrapMode = TextureWrapMode.Clamp;

            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    float dx = (x + 0.5f) / 256f * 2f - 1f;
                    float dy = (y + 0.5f) / 256f * 2f - 1f;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy);
                    float normalized = Mathf.Clamp01(distance);
                    float smooth = normalized * normalized * (3f - 2f * normalized);
                    // The glow colour goes from pale yellow at the centre to orange at the rim.
                    Color color = Color.Lerp(new Color(1f, 0.98f, 0.82f), new Color(1f, 0.34f, 0.07f), smooth);
                    // Alpha falls as (1 − distance)^2.25, reaching 0 at the edge of the inscribed
                    // circle, so the square's corners are transparent.
                    float alpha = Mathf.Pow(Mathf.Clamp01(1f - distance), 2.25f);
                    color.a = alpha;
                    _warmGlow.SetPixel(x, y, color);
                }
            }

            _warmGlow.Apply();

            _underwaterPlayerLight = new Texture2D(256, 256, TextureFormat.RGBA32, false)
            {
                name = "FMF Underwater White Player Light",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                hideFlags = HideFlags.HideAndDontSave
            };

            Color32[] lightPixels = new Color32[256 * 256];
            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    float dx = (x + 0.5f) / 256f * 2f - 1f;
                    float dy = (y + 0.5f) / 256f * 2f - 1f;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy);
                    float normalizedDistance = Mathf.Clamp01(distance);
                    // A steep power falloff, reduced further toward the rim by a factor going from
                    // 1.0 at the centre to 0.72 at the edge.
                    float falloff = Mathf.Clamp01(Mathf.Pow(Mathf.Clamp01(1f - normalizedDistance), 2.15f) * (0.72f + 0.28f * (1f - normalizedDistance)));
                    lightPixels[y * 256 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(falloff * 255f));
                }
            }

            _underwaterPlayerLight.SetPixels32(lightPixels);
            _underwaterPlayerLight.Apply(false, true);
            // These builders read bound radius settings, so they must run after the Bind calls.
            CreateVignetteTexture();
            CreateUnderwaterVignetteTexture();
            CreateBubbleTextures();
            CreateSakuraTextures();
            CreateHeatHazeTexture();
        }

        /// <summary>
        /// Frees every generated texture, then resets references, sentinels and styles, so a later
        /// CreateTextures and EnsureUiStyles could rebuild everything from scratch.
        /// </summary>
        private void DestroyTextures()
        {
            if (_white != null) Destroy(_white);
            if (_snowDot != null) Destroy(_snowDot);
            if (_sandStreak != null) Destroy(_sandStreak);
            if (_warmGlow != null) Destroy(_warmGlow);
            if (_vignetteTexture != null) Destroy(_vignetteTexture);
            if (_underwaterVignetteTexture != null) Destroy(_underwaterVignetteTexture);
            if (_underwaterPlayerLight != null) Destroy(_underwaterPlayerLight);
            if (_sakuraPetalTexture != null) Destroy(_sakuraPetalTexture);
            if (_sakuraGlowTexture != null) Destroy(_sakuraGlowTexture);
            if (_sakuraVignetteTexture != null) Destroy(_sakuraVignetteTexture);
            if (_bubbleTexture != null) Destroy(_bubbleTexture);
            if (_bubbleBlurTexture != null) Destroy(_bubbleBlurTexture);
            if (_heatHazeTexture != null) Destroy(_heatHazeTexture);
            if (_uiPanelTexture != null) Destroy(_uiPanelTexture);
            if (_uiHeaderTexture != null) Destroy(_uiHeaderTexture);
            if (_uiCardTexture != null) Destroy(_uiCardTexture);
            if (_uiToolbarTexture != null) Destroy(_uiToolbarTexture);
            if (_uiLineTexture != null) Destroy(_uiLineTexture);
            if (_uiTabIdleTexture != null) Destroy(_uiTabIdleTexture);
            if (_uiWinterTabTexture != null) Destroy(_uiWinterTabTexture);
            if (_uiSummerTabTexture != null) Destroy(_uiSummerTabTexture);
            if (_uiUnderwaterTabTexture != null) Destroy(_uiUnderwaterTabTexture);
            if (_uiJapanTabTexture != null) Destroy(_uiJapanTabTexture);
            if (_uiButtonTexture != null) Destroy(_uiButtonTexture);
            if (_uiButtonHoverTexture != null) Destroy(_uiButtonHoverTexture);
            if (_uiButtonPressedTexture != null) Destroy(_uiButtonPressedTexture);
            if (_uiToggleOnTexture != null) Destroy(_uiToggleOnTexture);
            if (_uiToggleHoverTexture != null) Destroy(_uiToggleHoverTexture);
            if (_uiToggleOffTexture != null) Destroy(_uiToggleOffTexture);
            for (int i = 0; i < _uiVignetteColorTextures.Length; i++)
            {
                if (_uiVignetteColorTextures[i] != null) Destroy(_uiVignetteColorTextures[i]);
            }
            if (_uiSliderTrackTexture != null) Destroy(_uiSliderTrackTexture);
            if (_uiSliderThumbTexture != null) Destroy(_uiSliderThumbTexture);

            _white = null;
            _snowDot = null;
            _sandStreak = null;
            _warmGlow = null;
            _vignetteTexture = null;
            _underwaterVignetteTexture = null;
            _underwaterPlayerLight = null;
            _sakuraPetalTexture = null;
            _sakuraGlowTexture = null;
            _sakuraVignetteTexture = null;
            // Resetting the baked radii to −1 means recreated masks are rebaked on their first
            // draw.
            _builtSakuraVignetteRadius = -1f;
            _bubbleTexture = null;
            _bubbleBlurTexture = null;
            _heatHazeTexture = null;
            _builtVignetteRadius = -1f;
            _builtUnderwaterVignetteRadius = -1f;
            _uiPanelTexture = null;
            _uiHeaderTexture = null;
            _uiCardTexture = null;
            _uiToolbarTexture = null;
            _uiLineTexture = null;
            _uiTabIdleTexture = null;
            _uiWinterTabTexture = null;
            _uiSummerTabTexture = null;
            _uiUnderwaterTabTexture = null;
            _uiJapanTabTexture = null;
            _uiButtonTexture = null;
            _uiButtonHoverTexture = null;
            _uiButtonPressedTexture = null;
            _uiToggleOnTexture = null;
            _uiToggleHoverTexture = null;
            _uiToggleOffTexture = null;
            _uiVignetteColorTextures = Array.Empty<Texture2D>();
            _vignetteColorStyles = Array.Empty<GUIStyle>();
            _uiSliderTrackTexture = null;
            _uiSliderThumbTexture = null;
            // With `_windowStyle` null, EnsureUiStyles will rebuild the whole style set the next
            // time the menu draws.
            _windowStyle = null;
            _headerStyle = null;
            _toolbarStyle = null;
            _cardStyle = null;
            _titleStyle = null;
            _eyebrowStyle = null;
            _logoStyle = null;
            _badgeStyle = null;
            _statusOnStyle = null;
            _statusOffStyle = null;
            _cardTitleStyle = null;
            _cardDescriptionStyle = null;
            _toggleOnStyle = null;
            _toggleOffStyle = null;
            _sliderStyle = null;
            _sliderThumbStyle = null;
            _sectionStyle = null;
            _sectionNumberStyle = null;
            _bodyStyle = null;
            _mutedStyle = null;
            _valueStyle = null;
            _buttonStyle = null;
            _smallButtonStyle = null;
            _masterButtonStyle = null;
            _footerStyle = null;
            _lineStyle = null;
            _tabStyle = null;
            _winterTabActiveStyle = null;
            _summerTabActiveStyle = null;
            _underwaterTabActiveStyle = null;
            _japanTabActiveStyle = null;
        }

        /// <summary>
        /// A value type: the update loops copy each element, change the copy and write it back. X
        /// and Y are screen fractions; Speed and Drift are per-second rates.
        /// </summary>
        private struct SnowParticle
        {
            public float X;
            public float Y;
            public float Speed;
            public float Drift;
            public float Size;
            public float Phase;
        }

        /// <summary>
        /// Also holds per-grain streak size factors (Height, Length), an opacity multiplier and a
        /// colour Tone from 0 to 1.
        /// </summary>
        private struct SandParticle
        {
            public float X;
            public float Y;
            public float Speed;
            public float Drift;
            public float Height;
            public float Length;
            public float Opacity;
            public float Tone;
            public float Phase;
        }

        /// <summary>
        /// Like SnowParticle, but Y decreases over time, and Size is reshuffled whenever the bubble
        /// wraps.
        /// </summary>
        private struct BubbleParticle
        {
            public float X;
            public float Y;
            public float Speed;
            public float Drift;
            public float Size;
            public float Phase;
        }

        /// <summary>
        /// Rotation is in degrees, and RotationSpeed is in degrees per second before the speed
        /// setting is applied.
        /// </summary>
        private struct SakuraPetalParticle
        {
            public float X;
            public float Y;
            public float Speed;
            public float Drift;
            public float Size;
            public float Rotation;
            public float RotationSpeed;
            public float Phase;
            public float Tone;
        }

        /// <summary>
        /// Same fields as BubbleParticle. DrawSakuraFireflies also uses Phase to fix each firefly's
        /// hue.
        /// </summary>
        private struct SakuraFireflyParticle
        {
            public float X;
            public float Y;
            public float Speed;
            public float Drift;
            public float Size;
            public float Phase;
        }

        /// <summary>
        /// The window's tabs. Besides choosing content, the value selects accent colours in the
        /// section headings and toggles.
        /// </summary>
        private enum SeasonTab
        {
            Winter,
            Summer,
            Underwater,
            Japan
        }
    }
}
