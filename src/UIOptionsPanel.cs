/*
 * Drives the options screen: it caches its Text, Toggle, Slider and tab objects by hierarchy path
 * when added, fills them from LocalData's archive each time it is shown, and writes every user
 * change back through LocalData's Refresh methods. Four menu buttons switch which of the four
 * sub-panels and tab checkmarks are active. Audio and graphics-quality changes are followed by a
 * Game.App refresh call so they take effect at once. Label text comes from LocalizationCfg and is
 * reapplied on show and whenever LocalData sends a Language notification while the panel is
 * visible. The back buttons either close a sub-panel or hide the whole screen, depending on
 * CurrentStatus.
 */
using Base;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIOptionsPanel : UIPanel
{
    /// <summary>
    /// Hides UIPanel's static ID with this panel's own key; it is passed to the base constructor
    /// and used with UIPanelMgr to hide this panel.
    /// </summary>
    public new static int ID = 700464359;
    public enum Status { Menu, ControlPanel, AudioPanel, GraphicsPanel, LanguagePanel }
    /// <summary>
    /// The view the back button treats as open. OnShow resets it to Menu, and OnBtBack reads it to
    /// choose between closing a sub-panel and leaving the screen.
    /// </summary>
    private Status CurrentStatus;
    private Text _txLocTitle;
    private Text _txLocMenuControl;
    private GameObject _objMenuControlCheckmark;
    private Text _txLocMenuAudio;
    private GameObject _objMenuAudioCheckmark;
    private Text _txLocMenuGraphics;
    private GameObject _objMenuGraphicsCheckmark;
    private Text _txLocMenuLanguage;
    private GameObject _objMenuLanguageCheckmark;
    private GameObject _objControlPanel;
    private Text _txLocControlPanelItem0;
    private GameObject _objControlPanelItem0Checkmark;
    private Text _txLocControlPanelItem1;
    private GameObject _objControlPanelItem1Checkmark;
    private Slider _sdControlPanelSteerSensitivity;
    private GameObject _objAudioPanel;
    private Text _txLocAudioPanelSFX;
    private Toggle _tgAudioPanelSFX;
    private Slider _sdAudioPanelSFX;
    private Text _txLocAudioPanelMusic;
    private Toggle _tgAudioPanelMusic;
    private Slider _sdAudioPanelMusic;
    private GameObject _objGraphicsPanel;
    private Text _txLocGraphicsPanelItem0;
    private Toggle _tgGraphicsPanelAuto;
    private Toggle _tgGraphicsPanelItem0;
    private Text _txLocGraphicsPanelItem1;
    private Toggle _tgGraphicsPanelItem1;
    private Text _txLocGraphicsPanelItem2;
    private Toggle _tgGraphicsPanelItem2;
    private Text _txLocGraphicsPanelItem3;
    private Toggle _tgGraphicsPanelItem3;
    private GameObject _objLanguagePanel;
    private Text _txLanguagePanelItem0;
    private Toggle _tgLanguagePanelItem0;
    private Text _txLanguagePanelItem1;
    private Toggle _tgLanguagePanelItem1;
    private Text _txLanguagePanelItem2;
    private Toggle _tgLanguagePanelItem2;
    private Text _txVersion;
    /// <summary>
    /// LocalData model, fetched on first show and reused afterwards. Every handler below reads and
    /// writes through it, so it must be set before any widget value changes.
    /// </summary>
    private LocalData localData;

    public UIOptionsPanel() : base(ID, "UIOptionsPanel")
    {
    }

    /// <summary>
    /// Lists LocalData as the only observed data source, so OnNotified is driven by LocalData
    /// changes.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        List<int> ids = new List<int>();
        ids.Add(LocalData.ID);
        return ids;
    }

    public override void OnNotified(int dataID)
    {
        // Notifications while hidden are dropped. OnShow calls RefreshLanguage itself, so a
        // language change made in the meantime is still applied the next time the panel opens.
        if (IsShowing == false) { return; }

        if (dataID == LocalData.ID)
        {
            LocalData data = (LocalData)Framework.Model.GetData(LocalData.ID);
            // Other notification sub-types are ignored; only Language causes the labels to be
            // reapplied.
            if (data.NotifyOptionsSubType == LocalData.OptionsSubType.Language)
            {
                RefreshLanguage();
            }
        }
    }

    /// <summary>
    /// Resolves every widget by its path under PanelObj and attaches the handlers. Transform.Find
    /// returns null for a path that no longer matches the hierarchy, and the chained GetComponent
    /// or gameObject then throws. Renaming a child in the prefab therefore requires updating its
    /// path here.
    /// </summary>
    protected override void OnAdd()
    {
        _txLocTitle = PanelObj.Find("Frame/Top/Title/Text").GetComponent<Text>();

        _txLocMenuControl = PanelObj.Find("Frame/Content/Menu/Button-Control/Text").GetComponent<Text>();
        _objMenuControlCheckmark = PanelObj.Find("Frame/Content/Menu/Button-Control/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Menu/Button-Control").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtControl);

        _txLocMenuAudio = PanelObj.Find("Frame/Content/Menu/Button-Audio/Text").GetComponent<Text>();
        _objMenuAudioCheckmark = PanelObj.Find("Frame/Content/Menu/Button-Audio/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Menu/Button-Audio").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtAudio);

        _txLocMenuGraphics = PanelObj.Find("Frame/Content/Menu/Button-Graphics/Text").GetComponent<Text>();
        _objMenuGraphicsCheckmark = PanelObj.Find("Frame/Content/Menu/Button-Graphics/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Menu/Button-Graphics").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtGraphics);

        _txLocMenuLanguage = PanelObj.Find("Frame/Content/Menu/Button-Language/Text").GetComponent<Text>();
        _objMenuLanguageCheckmark = PanelObj.Find("Frame/Content/Menu/Button-Language/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Menu/Button-Language").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtLanguage);

        _objControlPanel = PanelObj.Find("Frame/Content/Panels/ControlPanel").gameObject;
        _txLocControlPanelItem0 = PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item0/Text").GetComponent<Text>();
        _objControlPanelItem0Checkmark = PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item0/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item0").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtControlPanelItem0);
        _txLocControlPanelItem1 = PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item1/Text").GetComponent<Text>();
        _objControlPanelItem1Checkmark = PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item1/Checkmark").gameObject;
        PanelObj.Find("Frame/Content/Panels/ControlPanel/Content/Button-Item1").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtControlPanelItem1);
        // Slider changes are converted to a sensitivity value in the handler, not stored as the
        // raw slider fraction.
        _sdControlPanelSteerSensitivity = PanelObj.Find("Frame/Content/Panels/ControlPanel/Sensitivity/Slider").GetComponent<Slider>();
        _sdControlPanelSteerSensitivity.onValueChanged.AddListener(UIOptionsPanel_OnSdControlPanelSteerSensitivity);

        _objAudioPanel = PanelObj.Find("Frame/Content/Panels/AudioPanel").gameObject;
        _txLocAudioPanelSFX = PanelObj.Find("Frame/Content/Panels/AudioPanel/SFX/Text").GetComponent<Text>();
        _tgAudioPanelSFX = PanelObj.Find("Frame/Content/Panels/AudioPanel/SFX/Toggle").GetComponent<Toggle>();
        _tgAudioPanelSFX.onValueChanged.AddListener(UIOptionsPanel_OnTgAudioPanelSFX);
        _sdAudioPanelSFX = PanelObj.Find("Frame/Content/Panels/AudioPanel/SFX/Slider").GetComponent<Slider>();
        _sdAudioPanelSFX.onValueChanged.AddListener(UIOptionsPanel_OnSdAudioPanelSFX);
        _txLocAudioPanelMusic = PanelObj.Find("Frame/Content/Panels/AudioPanel/Music/Text").GetComponent<Text>();
        _tgAudioPanelMusic = PanelObj.Find("Frame/Content/Panels/AudioPanel/Music/Toggle").GetComponent<Toggle>();
        _tgAudioPanelMusic.onValueChanged.AddListener(UIOptionsPanel_OnTgAudioPanelMusic);
        _sdAudioPanelMusic = PanelObj.Find("Frame/Content/Panels/AudioPanel/Music/Slider").GetComponent<Slider>();
        _sdAudioPanelMusic.onValueChanged.AddListener(UIOptionsPanel_OnSdAudioPanelMusic);

        _objGraphicsPanel = PanelObj.Find("Frame/Content/Panels/GraphicsPanel").gameObject;
        _txLocGraphicsPanelItem0 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item0/Label").GetComponent<Text>();
        _tgGraphicsPanelAuto = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/Auto/Toggle").GetComponent<Toggle>();
        _tgGraphicsPanelAuto.onValueChanged.AddListener(UIOptionsPanel_OnTgGraphicsPanelAuto);

        // The quality toggle component sits on the TG_Item node itself, while its text is the
        // Label child found just above.
        _tgGraphicsPanelItem0 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item0").GetComponent<Toggle>();
        _tgGraphicsPanelItem0.onValueChanged.AddListener(UIOptionsPanel_OnTgGraphicsPanelItem0);
        _txLocGraphicsPanelItem1 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item1/Label").GetComponent<Text>();
        _tgGraphicsPanelItem1 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item1").GetComponent<Toggle>();
        _tgGraphicsPanelItem1.onValueChanged.AddListener(UIOptionsPanel_OnTgGraphicsPanelItem1);
        _txLocGraphicsPanelItem2 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item2/Label").GetComponent<Text>();
        _tgGraphicsPanelItem2 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item2").GetComponent<Toggle>();
        _tgGraphicsPanelItem2.onValueChanged.AddListener(UIOptionsPanel_OnTgGraphicsPanelItem2);
        _txLocGraphicsPanelItem3 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item3/Label").GetComponent<Text>();
        _tgGraphicsPanelItem3 = PanelObj.Find("Frame/Content/Panels/GraphicsPanel/Scroll View/Viewport/Content/TG_Item3").GetComponent<Toggle>();
        _tgGraphicsPanelItem3.onValueChanged.AddListener(UIOptionsPanel_OnTgGraphicsPanelItem3);

        _objLanguagePanel = PanelObj.Find("Frame/Content/Panels/LanguagePanel").gameObject;
        _txLanguagePanelItem0 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item0/Label").GetComponent<Text>();
        _tgLanguagePanelItem0 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item0").GetComponent<Toggle>();
        _tgLanguagePanelItem0.onValueChanged.AddListener(UIOptionsPanel_OnTgLanguagePanelItem0);
        _txLanguagePanelItem1 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item1/Label").GetComponent<Text>();
        _tgLanguagePanelItem1 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item1").GetComponent<Toggle>();
        _tgLanguagePanelItem1.onValueChanged.AddListener(UIOptionsPanel_OnTgLanguagePanelItem1);
        _txLanguagePanelItem2 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item2/Label").GetComponent<Text>();
        _tgLanguagePanelItem2 = PanelObj.Find("Frame/Content/Panels/LanguagePanel/Scroll View/Viewport/Content/TG_Item2").GetComponent<Toggle>();
        _tgLanguagePanelItem2.onValueChanged.AddListener(UIOptionsPanel_OnTgLanguagePanelItem2);

        _txVersion = PanelObj.Find("Frame/Text-Version").GetComponent<Text>();
        // Shown as "v " followed by Application.version; nothing else writes this label.
        _txVersion.text = "v " + Application.version;

        // The outer BT_Back and the title-bar back button share one handler, so they behave
        // identically.
        PanelObj.Find("BT_Back").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtBack);
        PanelObj.Find("Frame/Top/Title/BT_Back").GetComponent<Button>().onClick.AddListener(UIOptionsPanel_OnBtBack);
    }

    /// <summary>
    /// Pulls each label's text from LocalizationCfg by numeric key for the current language. The
    /// language list labels and the version text are not set here.
    /// </summary>
    private void RefreshLanguage()
    {
        _txLocTitle.text = LocalizationCfg.GetContent(5000);
        _txLocMenuControl.text = LocalizationCfg.GetContent(5001);
        _txLocMenuAudio.text = LocalizationCfg.GetContent(5002);
        _txLocMenuGraphics.text = LocalizationCfg.GetContent(5003);
        _txLocMenuLanguage.text = LocalizationCfg.GetContent(5004);
        _txLocControlPanelItem0.text = LocalizationCfg.GetContent(5005);
        _txLocControlPanelItem1.text = LocalizationCfg.GetContent(5006);
        _txLocAudioPanelSFX.text = LocalizationCfg.GetContent(5007);
        _txLocAudioPanelMusic.text = LocalizationCfg.GetContent(5008);
        _txLocGraphicsPanelItem0.text = LocalizationCfg.GetContent(5011);
        _txLocGraphicsPanelItem1.text = LocalizationCfg.GetContent(5012);
        _txLocGraphicsPanelItem2.text = LocalizationCfg.GetContent(5013);
        _txLocGraphicsPanelItem3.text = LocalizationCfg.GetContent(5014);
    }

    protected override void OnShow()
    {
        // Fetched here rather than in OnAdd. It must come before the widget assignments below,
        // because setting a Slider value or Toggle isOn to a different state fires the listeners
        // wired in OnAdd, and those handlers dereference localData.
        if (localData == null)
        {
            localData = (LocalData)Framework.Model.GetData(LocalData.ID);
        }
        RefreshLanguage();

        // ToggleBottom(false) is called on the main menu panel while this screen is shown.
        // OnBtBack shows that panel again when MenuState is in MainMenu.
        UIMainMenuPanel uiMainMenuPanel = (UIMainMenuPanel)Game.UIPanelMgr.GetPanel(UIMainMenuPanel.ID);
        uiMainMenuPanel.ToggleBottom(false);

        this.CurrentStatus = Status.Menu;

        RefreshLanguage();

        // Every show opens on the Audio tab: its panel and checkmark are active and the other
        // three are off, whichever tab was open last time.
        _objControlPanel.SetActive(false);
        _objMenuControlCheckmark.SetActive(false);
        _objAudioPanel.SetActive(true);
        _objMenuAudioCheckmark.SetActive(true);
        _objGraphicsPanel.SetActive(false);
        _objMenuGraphicsCheckmark.SetActive(false);
        _objLanguagePanel.SetActive(false);
        _objMenuLanguageCheckmark.SetActive(false);

        // ControlType 0 ticks item 0 and 1 ticks item 1. Any other value leaves both checkmarks as
        // they were after the previous show.
        if (localData.Archive.ControlType == 0)
        {
            _objControlPanelItem0Checkmark.SetActive(true);
            _objControlPanelItem1Checkmark.SetActive(false);
        }
        else if (localData.Archive.ControlType == 1)
        {
            _objControlPanelItem0Checkmark.SetActive(false);
            _objControlPanelItem1Checkmark.SetActive(true);
        }
        // Maps the stored sensitivity to a slider fraction, the inverse of the slider handler.
        // With SensitivityMin 0.5, SensitivityMax 2.5 and a stored 1.5, the result is (1.5 - 0.5)
        // / (2.5 - 0.5) = 0.5.
        _sdControlPanelSteerSensitivity.value = (localData.Archive.ControlSteerSensitivity - localData.SensitivityMin) / (localData.SensitivityMax - localData.SensitivityMin);
        // The toggle shows "enabled" while the archive stores "muted", so the flag is inverted
        // here and inverted back in the toggle handlers.
        _tgAudioPanelSFX.isOn = !localData.Archive.AudioSFXMute;
        _sdAudioPanelSFX.value = localData.Archive.AudioSFXVolume;
        _tgAudioPanelMusic.isOn = !localData.Archive.AudioMusicMute;
        _sdAudioPanelMusic.value = localData.Archive.AudioMusicVolume;
        _tgGraphicsPanelAuto.isOn = localData.Archive.GraphicsAuto;
        // One of the four quality toggles is set on for levels 0 to 3, and a level outside that
        // range leaves them unchanged. Only a toggle that turns on triggers a write, because the
        // item handlers ignore the off event.
        if (localData.Archive.GraphicsQuality == 0)
        {
            _tgGraphicsPanelItem0.isOn = true;
            _tgGraphicsPanelItem1.isOn = false;
            _tgGraphicsPanelItem2.isOn = false;
            _tgGraphicsPanelItem3.isOn = false;
        }
        else if (localData.Archive.GraphicsQuality == 1)
        {
            _tgGraphicsPanelItem0.isOn = false;
            _tgGraphicsPanelItem1.isOn = true;
            _tgGraphicsPanelItem2.isOn = false;
            _tgGraphicsPanelItem3.isOn = false;
        }
        else if (localData.Archive.GraphicsQuality == 2)
        {
            _tgGraphicsPanelItem0.isOn = false;
            _tgGraphicsPanelItem1.isOn = false;
            _tgGraphicsPanelItem2.isOn = true;
            _tgGraphicsPanelItem3.isOn = false;
        }
        else if (localData.Archive.GraphicsQuality == 3)
        {
            _tgGraphicsPanelItem0.isOn = false;
            _tgGraphicsPanelItem1.isOn = false;
            _tgGraphicsPanelItem2.isOn = false;
            _tgGraphicsPanelItem3.isOn = true;
        }

        // Selection follows LocalizationCfg.CurrentLanguage rather than the archive. A language
        // other than these three leaves the toggles unchanged.
        if (LocalizationCfg.CurrentLanguage == LocalizationCfg.Key.English)
        {
            _tgLanguagePanelItem0.isOn = true;
            _tgLanguagePanelItem1.isOn = false;
            _tgLanguagePanelItem2.isOn = false;
        }
        else if (LocalizationCfg.CurrentLanguage == LocalizationCfg.Key.Simplified_Chinese)
        {
            _tgLanguagePanelItem0.isOn = false;
            _tgLanguagePanelItem1.isOn = true;
            _tgLanguagePanelItem2.isOn = false;
        }
        else if (LocalizationCfg.CurrentLanguage == LocalizationCfg.Key.Traditional_Chinese)
        {
            _tgLanguagePanelItem0.isOn = false;
            _tgLanguagePanelItem1.isOn = false;
            _tgLanguagePanelItem2.isOn = true;
        }
    }

    /// <summary>
    /// Each tab button activates its own panel and checkmark and deactivates the other three, so
    /// exactly one tab is visible after any click.
    /// </summary>
    private void UIOptionsPanel_OnBtControl()
    {
        _objMenuControlCheckmark.SetActive(true);
        _objMenuAudioCheckmark.SetActive(false);
        _objMenuGraphicsCheckmark.SetActive(false);
        _objMenuLanguageCheckmark.SetActive(false);

        _objControlPanel.SetActive(true);
        _objAudioPanel.SetActive(false);
        _objGraphicsPanel.SetActive(false);
        _objLanguagePanel.SetActive(false);
    }

    private void UIOptionsPanel_OnBtAudio()
    {
        _objMenuControlCheckmark.SetActive(false);
        _objMenuAudioCheckmark.SetActive(true);
        _objMenuGraphicsCheckmark.SetActive(false);
        _objMenuLanguageCheckmark.SetActive(false);

        _objControlPanel.SetActive(false);
        _objAudioPanel.SetActive(true);
        _objGraphicsPanel.SetActive(false);
        _objLanguagePanel.SetActive(false);
    }

    private void UIOptionsPanel_OnBtGraphics()
    {
        _objMenuControlCheckmark.SetActive(false);
        _objMenuAudioCheckmark.SetActive(false);
        _objMenuGraphicsCheckmark.SetActive(true);
        _objMenuLanguageCheckmark.SetActive(false);

        _objControlPanel.SetActive(false);
        _objAudioPanel.SetActive(false);
        _objGraphicsPanel.SetActive(true);
        _objLanguagePanel.SetActive(false);
    }

    private void UIOptionsPanel_OnBtLanguage()
    {
        _objMenuControlCheckmark.SetActive(false);
        _objMenuAudioCheckmark.SetActive(false);
        _objMenuGraphicsCheckmark.SetActive(false);
        _objMenuLanguageCheckmark.SetActive(true);

        _objControlPanel.SetActive(false);
        _objAudioPanel.SetActive(false);
        _objGraphicsPanel.SetActive(false);
        _objLanguagePanel.SetActive(true);
    }

    /// <summary>
    /// Switches to control scheme 0 while passing the stored steer sensitivity through, so only the
    /// type changes in the archive.
    /// </summary>
    private void UIOptionsPanel_OnBtControlPanelItem0()
    {
        _objControlPanelItem0Checkmark.SetActive(true);
        _objControlPanelItem1Checkmark.SetActive(false);
        localData.RefreshControl(0, localData.Archive.ControlSteerSensitivity);
    }

    private void UIOptionsPanel_OnBtControlPanelItem1()
    {
        _objControlPanelItem0Checkmark.SetActive(false);
        _objControlPanelItem1Checkmark.SetActive(true);
        localData.RefreshControl(1, localData.Archive.ControlSteerSensitivity);
    }

    private void UIOptionsPanel_OnSdControlPanelSteerSensitivity(float value)
    {
        // Inverse of the mapping in OnShow. Slider 0.5 with min 0.5 and max 2.5 gives 0.5 + 2.0 *
        // 0.5 = 1.5, and slider values 0 and 1 give exactly the minimum and maximum.
        float steerSensitivity = localData.SensitivityMin + (localData.SensitivityMax - localData.SensitivityMin) * value;
        // Keeps the current control type, so dragging the slider never changes the scheme.
        localData.RefreshControl(localData.Archive.ControlType, steerSensitivity);
    }

    private void UIOptionsPanel_OnTgAudioPanelSFX(bool on)
    {
        // on means enabled, so !on is the mute flag. The current volume is passed through
        // unchanged, and then Game.App.OnRefreshAudio applies the setting.
        localData.RefreshAudioSFX(!on, localData.Archive.AudioSFXVolume);
        Game.App.OnRefreshAudio();
    }

    private void UIOptionsPanel_OnSdAudioPanelSFX(float value)
    {
        // A volume change keeps the existing mute flag, so moving the slider does not unmute the
        // channel.
        localData.RefreshAudioSFX(localData.Archive.AudioSFXMute, value);
        Game.App.OnRefreshAudio();
    }

    private void UIOptionsPanel_OnTgAudioPanelMusic(bool on)
    {
        // Same inversion as the SFX toggle, applied to music mute while keeping the music volume.
        localData.RefreshAudioMusic(!on, localData.Archive.AudioMusicVolume);
        Game.App.OnRefreshAudio();
    }

    private void UIOptionsPanel_OnSdAudioPanelMusic(float value)
    {
        localData.RefreshAudioMusic(localData.Archive.AudioMusicMute, value);
        Game.App.OnRefreshAudio();
    }

    /// <summary>
    /// Records the auto flag while keeping the current quality level.
    /// </summary>
    private void UIOptionsPanel_OnTgGraphicsPanelAuto(bool on)
    {
        localData.RefreshGraphics(localData.Archive.GraphicsQuality, on);
    }

    /// <summary>
    /// Acts only when this toggle turns on. The off event is ignored, so switching from one level
    /// to another writes only the level being selected, followed by one OnRefreshGraphic call.
    /// </summary>
    private void UIOptionsPanel_OnTgGraphicsPanelItem0(bool on)
    {
        if (on)
        {
            localData.RefreshGraphics(0, localData.Archive.GraphicsAuto);
            Game.App.OnRefreshGraphic();
        }
    }

    private void UIOptionsPanel_OnTgGraphicsPanelItem1(bool on)
    {
        if (on)
        {
            localData.RefreshGraphics(1, localData.Archive.GraphicsAuto);
            Game.App.OnRefreshGraphic();
        }
    }

    private void UIOptionsPanel_OnTgGraphicsPanelItem2(bool on)
    {
        if (on)
        {
            localData.RefreshGraphics(2, localData.Archive.GraphicsAuto);
            Game.App.OnRefreshGraphic();
        }
    }

    private void UIOptionsPanel_OnTgGraphicsPanelItem3(bool on)
    {
        if (on)
        {
            localData.RefreshGraphics(3, localData.Archive.GraphicsAuto);
            Game.App.OnRefreshGraphic();
        }
    }

    /// <summary>
    /// Only the toggle turning on records a language. This handler does not relabel the panel;
    /// relabelling happens in OnNotified on a Language notification.
    /// </summary>
    private void UIOptionsPanel_OnTgLanguagePanelItem0(bool on)
    {
        if (on)
        {
            localData.RefreshLanguage(LocalizationCfg.Key.English);
        }
    }

    private void UIOptionsPanel_OnTgLanguagePanelItem1(bool on)
    {
        if (on)
        {
            localData.RefreshLanguage(LocalizationCfg.Key.Simplified_Chinese);
        }
    }

    private void UIOptionsPanel_OnTgLanguagePanelItem2(bool on)
    {
        if (on)
        {
            localData.RefreshLanguage(LocalizationCfg.Key.Traditional_Chinese);
        }
    }

    /// <summary>
    /// In Menu status it closes the whole screen. In any sub-panel status it hides that sub-panel
    /// and returns to Menu, leaving the options screen open.
    /// </summary>
    private void UIOptionsPanel_OnBtBack()
    {
        if (this.CurrentStatus == Status.Menu)
        {
            Game.UIPanelMgr.HidePanel(UIOptionsPanel.ID);

            // The main menu panel is shown again only when MenuState reports MainMenu; otherwise
            // hiding this panel leaves whatever is beneath it.
            MenuState menuState = (MenuState)Game.App.GetState(MenuState.ID);
            if (menuState.CurrentStatus == MenuState.Status.MainMenu)
            {
                Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
            }
        }
        else if (this.CurrentStatus == Status.ControlPanel)
        {
            _objControlPanel.SetActive(false);
            this.CurrentStatus = Status.Menu;
        }
        else if (this.CurrentStatus == Status.AudioPanel)
        {
            _objAudioPanel.SetActive(false);
            this.CurrentStatus = Status.Menu;
        }
        else if (this.CurrentStatus == Status.GraphicsPanel)
        {
            _objGraphicsPanel.SetActive(false);
            this.CurrentStatus = Status.Menu;
        }
        else if (this.CurrentStatus == Status.LanguagePanel)
        {
            _objLanguagePanel.SetActive(false);
            this.CurrentStatus = Status.Menu;
        }
    }
}
