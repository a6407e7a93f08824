/*
 * Runs the blade room screen, where the player browses saved blades, separates one to swap its
 * middle and bottom parts, and fuses it back with or without saving. Enter sets up audio,
 * subpanels, multiplayer listeners and the connection-lost delegate, builds the environment
 * controller from the ChooseBlade transforms, and shows the first pending tutorial page; Exit
 * removes those registrations again. Two stat snapshots are shared: mCurrentBladeStats holds the
 * blade as chosen and mModifiedBladeStats the blade with swapped parts, and both feed the type
 * icons and modify stat bars. Swipe and tap gestures exist only while InputEnabled is true, which
 * tutorial pages, other dialogs and multiplayer prompts switch off and on. Almost every action
 * reaches the 3D blade by casting the current game state to ChooseBladesState, so that state must
 * be current while this screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class ChooseBladeDialog : DialogController
{
   /// <summary>
   /// Tutorial pages, stepped from Welcome through Battle in declaration order by NextTutorialPage;
   /// Modify and Continue each lead straight back to None.
   /// </summary>
   enum TutorialState
   {
      None,
      Welcome,
      BladeType,
      Stats,
      Store,
      BattleHistory,
      Scan,
      Battle,
      Modify,
      Continue
   }

   [SerializeField] private CurrencyPanel currencyPanel;
   [SerializeField] private BladeRoomStats stats;
   [SerializeField] private BladeRoomHistoryPanelController historyPanel;
   [SerializeField] private BladeRoomModifyStatsController modifyStats;
   [SerializeField] private BladeRoomHeadlineController headline;
   [SerializeField] private BladeRoomBottomNavigation bottomNavigation;
   [SerializeField] private AvatarTrackButton avatarTrackButton;
   [SerializeField] private BladeRoomPartSelector middlePartSelector;
   [SerializeField] private BladeRoomPartSelector bottomPartSelector;
   [SerializeField] private BladeSelectPanelController bladeSelector;
   [SerializeField] private BattleModeSelect battleModeSelect;
   [SerializeField] private PromptController multiplayerErrorPrompt;
   [SerializeField] private SnappyButton backButton;
   [SerializeField] private StoreRefreshChecker storeRefresh;
   [SerializeField] private CanvasGroup tutorialDimmer;
   [SerializeField] private GameObject welcomeTutorial;
   [SerializeField] private GameObject bladeTypeTutorial;
   [SerializeField] private GameObject statsTutorial;
   [SerializeField] private GameObject storeTutorial;
   [SerializeField] private GameObject battleHistoryTutorial;
   [SerializeField] private GameObject scanTutorial;
   [SerializeField] private GameObject battleTutorial;
   [SerializeField] private GameObject continueTutorial;
   [SerializeField] private GameObject modifyTutorial;
   [SerializeField] private MultiplayerLounge multiplayerLounge;

   /// <summary>
   /// Type icons for the blade with swapped parts, set by UpdateModifyIcons; Icons below shows the
   /// chosen blade and is set by UpdateTypeIcons.
   /// </summary>
   [SerializeField] private BladeRoomTypeIconGroup modifyIcons;
   public BladeRoomTypeIconGroup Icons;
   public VariantGroup TopVariants;
   public VariantGroup MiddleVariants;
   public VariantGroup BottomVariants;

   /// <summary>
   /// Created anew on every Enter, advanced each frame in Update and shut down in Exit.
   /// </summary>
   private BladeRoomEnvironmentController environment;

   private TutorialState tutorialState;

   /// <summary>
   /// Baseline stats of the chosen blade, read when a blade is picked, separated or the screen
   /// returns to choose mode; the modify bars compare against it.
   /// </summary>
   private BladeManager.BladeStats mCurrentBladeStats;
   /// <summary>
   /// Stats of the blade with its current parts, read after every part swap and every frame while
   /// modifying.
   /// </summary>
   private BladeManager.BladeStats mModifiedBladeStats;
   /// <summary>
   /// True while the parts layout is shown; it decides what swipes change and which tap zone is
   /// active.
   /// </summary>
   private bool mIsModifying;
   /// <summary>
   /// Set by Save and read by FuseStarted, so only a Save followed by a fuse stores the blade;
   /// Cancel leaves it false.
   /// </summary>
   private bool mNeedToSave;
   /// <summary>
   /// Cleared in Enter so the first Update reads stats and refreshes icons once the blade is in
   /// place.
   /// </summary>
   private bool mIconsInitialized;
   private BladeRoomModel model;
   /// <summary>
   /// Seconds since the last modify toggle or Cancel, summed in Update; ModifyBlade and HandleTap
   /// act only above one second, which keeps repeated taps from toggling mid-animation.
   /// </summary>
   private float mTimeSinceModifySelected;

   /// <summary>
   /// Mirrors whether the three gesture handlers are registered; change it only through
   /// InputEnabled so adds and removes stay paired.
   /// </summary>
   private bool _inputEnabled;
   /// <summary>
   /// Raw dialog count seen on the previous frame.
   /// </summary>
   private int _activeDialogCount;

   /// <summary>
   /// Stat objects are allocated once here and reused on every Enter. Returns true whatever the
   /// base call does.
   /// </summary>
   public override bool Initialize(string name)
   {
      mCurrentBladeStats = new BladeManager.BladeStats();
      mModifiedBladeStats = new BladeManager.BladeStats();
      
      base.Initialize(name);

      return true;
   }

   public override void Terminate()
   {
      base.Terminate();
   }

   /// <summary>
   /// Order matters: subpanels are initialized before the blade is changed and the layout set, and
   /// input is turned on only at the end.
   /// </summary>
   public override void Enter()
   {
      base.Enter();

      AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Ambience", 0, false); 
      AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Bootup", 0, true);
      MusicManager.Instance.Play("Theme_General", true);

      // Added once per Enter and removed in Exit, so re-entering does not stack listeners.
      model = BladeRoomModel.Instance;
      model.AddEventListener("bladeChange", onBladeChange);

      stats.Init();
      modifyStats.Init();
      headline.Init();
      bottomNavigation.Init();
      bladeSelector.Init();
      middlePartSelector.Init();
      bottomPartSelector.Init();
      historyPanel.Init();
      battleModeSelect.Init();
      TopVariants.Init();
      MiddleVariants.Init();
      BottomVariants.Init();

      // The point count shown is the one saved at the moment of entry.
      currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints());

      // multi player stuff
      multiplayerLounge.Dispatch.AddEventListener("close", OnMultiPlayerLoungeClose);
      multiplayerLounge.Dispatch.AddEventListener("cancel", OnMultiplayerHostCancel);
      // Only one delegate is held; Exit clears it with null so a lost connection does not reach
      // this screen afterwards.
      NetworkConnectionManager.Instance.SetConnectionLostDelegate(OnMultiplayerConnectionFail);

      // The cast throws if the current game state is not ChooseBladesState.
      ChooseBlade blade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

      // passed ChooseBlade transforms via GameState
      environment = new BladeRoomEnvironmentController(blade.environtmentTransform, blade.bladeTransform);

      // ChangeBlade runs before SwitchToModifyBlade(false), which reads model.CurrentBlade to fill
      // the part selectors.
      model.ChangeBlade();
      SwitchToModifyBlade(false);
      // Cleared after the layout switch so the first Update repeats the stat read and icon update.
      mIconsInitialized = false;

      // Reset so NextTutorialPage starts its check from None on every entry.
      tutorialState = TutorialState.None;
      // A tutorial page switches gestures off; with no page shown they are switched on.
      NextTutorialPage();

      // Input is enabled last so handlers are not registered while the screen is still being
      // built, and only when no tutorial page covers the screen.
      if(tutorialState == TutorialState.None)
         InputEnabled = true;

      Entered();
   }

   /// <summary>
   /// Undoes Enter: stops the ambience cue, removes the blade listener, closes subpanels and drops
   /// multiplayer registrations.
   /// </summary>
   public override void Exit(bool terminate)
   {
      base.Exit(terminate);

      AudioManager.Instance.StopCue("Audio/Cues/BladeRoom_Ambience");

      model.RemoveEventListener("bladeChange", onBladeChange);

      stats.Exit();
      environment.Exit();
      bottomNavigation.Exit();
      historyPanel.Exit();
      bladeSelector.Exit();
      middlePartSelector.Exit();
      bottomPartSelector.Exit();
      storeRefresh.HideBadge();
      battleModeSelect.Close();
      multiplayerLounge.Dispatch.RemoveEventListener("close", OnMultiPlayerLoungeClose);
      multiplayerLounge.Dispatch.RemoveEventListener("cancel", OnMultiplayerHostCancel);
      NetworkConnectionManager.Instance.SetConnectionLostDelegate(null);

      // Removes the gesture handlers so the shared InputManager stops calling into this screen
      // after it leaves.
      InputEnabled = false;

      Exited();
   }

   #region Input Events
   /// <summary>
   /// The setter returns early when the value is unchanged, so many callers can set it without
   /// adding the handlers twice or removing ones never added.
   /// </summary>
   private bool InputEnabled
   {
      get
      {
         return _inputEnabled;
      }
      set
      {
         if(_inputEnabled == value)
            return;

         if(value == true)
         {
            Debug.Log("ENABLED INPUTS");

            InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDLEFT, HandleLeftSwipe);
            InputManager.Instance.AddEventHandler(InputManager.InputEventType.SWIPEDRIGHT, HandleRightSwipe);
            InputManager.Instance.AddEventHandler(InputManager.InputEventType.TAPPED, HandleTap);
         }
         else
         {
            Debug.Log("DISABLE INPUTS");

            InputManager.Instance.RemoveEventHandler(HandleLeftSwipe);
            InputManager.Instance.RemoveEventHandler(HandleRightSwipe);
            InputManager.Instance.RemoveEventHandler(HandleTap);
         }

         _inputEnabled = value;
      }
   }
   #endregion

   /// <summary>
   /// Polls the dialog count every frame so gestures follow other dialogs opening and closing.
   /// </summary>
   private void Update()
   {
      ActiveDialogCount = DialogManager.Instance.mActiveDialogs.Count;

      mTimeSinceModifySelected += Time.deltaTime;

      // One-off refresh on the first frame after Enter.
      if(mIconsInitialized == false)
      {
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);

         UpdateTypeIcons();

         model.ChangeBlade();
         mIconsInitialized = true;
      }

      environment.Update();

      // Animated bar update; does nothing outside modify mode.
      UpdateStatBars(true);
   }

   /// <summary>
   /// The setter runs its logic only when the count changes. Example: this screen plus DebugHud
   /// gives 2, lowered to 1, so input turns on; a prompt opening makes it 3, lowered to 2, so input
   /// turns off.
   /// </summary>
   private int ActiveDialogCount
   {
      get
      {
         return _activeDialogCount;
      }
      set
      {
         if(_activeDialogCount == value)
            return;

         _activeDialogCount = value;

         // The debug overlay is not counted as a covering dialog.
         if(DialogManager.Instance.mActiveDialogs.ContainsKey("DebugHud"))
            value--;       
         
         // A count of one is this screen itself; any further dialog on top disables gesture input,
         // and dropping back to one re-enables it unless a tutorial page is shown. The backing
         // field stores the raw count, so the adjustment only affects this decision.
         if(value > 1)
            InputEnabled = false;
         else if(tutorialState == TutorialState.None)
            InputEnabled = true;
      }
   }

   /// <summary>
   /// In modify mode reads the live stats into mModifiedBladeStats and shows them against the
   /// baseline; in choose mode nothing happens.
   /// </summary>
   private void UpdateStatBars(bool animate)
   {
      if(mIsModifying == true)
      {
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
         modifyStats.UpdateStats(mCurrentBladeStats, mModifiedBladeStats, animate);
      }
   }

   /// <summary>
   /// Gestures stay off while battle mode select is open; its close event turns them back on once.
   /// </summary>
   public void Play()
   {
      InputEnabled = false;

      battleModeSelect.Dispatch.AddEventListener("close", OnBattleModeSelectClose);
      battleModeSelect.Open();
   }

   /// <summary>
   /// Removes itself, so each Play pairs one add with one remove.
   /// </summary>
   private void OnBattleModeSelectClose()
   {
      InputEnabled = true;

      battleModeSelect.Dispatch.RemoveEventListener("close", OnBattleModeSelectClose);
   }

   public void ShowHistory()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).ShowHistory();   
   }

   /// <summary>
   /// Both snapshots are refilled from the new blade so baseline and modified agree, then icons are
   /// taken from the baseline.
   /// </summary>
   public void NextBlade()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBlade();
      model.ChangeBlade();

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateTypeIcons();
   }

   /// <summary>
   /// Mirror of NextBlade, stepping the other way.
   /// </summary>
   public void PrevBlade()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBlade();
      model.ChangeBlade();

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateTypeIcons();
   }

   /// <summary>
   /// Only the modified snapshot is refilled, so the baseline still holds the blade before
   /// separation and the bars show the difference the swap makes.
   /// </summary>
   public void PrevMiddle()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevMiddle();
      model.ChangeBlade();

      // Variant group is rebuilt for the newly chosen middle part.
      MiddleVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle());

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateModifyIcons();
   }

   /// <summary>
   /// Same as PrevMiddle, stepping forward.
   /// </summary>
   public void NextMiddle()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextMiddle();
      model.ChangeBlade();

      MiddleVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle());

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateModifyIcons();
   }

   /// <summary>
   /// Bottom-part counterpart of PrevMiddle; the baseline is left untouched.
   /// </summary>
   public void PrevBottom()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().PrevBottom();
      model.ChangeBlade();

      BottomVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom());

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateModifyIcons();
   }

   /// <summary>
   /// Same as PrevBottom, stepping forward.
   /// </summary>
   public void NextBottom()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().NextBottom();
      model.ChangeBlade();

      BottomVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom());

      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
      UpdateModifyIcons();
   }

   /// <summary>
   /// Ignored within one second of the last toggle or Cancel. The blade is separated and the
   /// baseline read before the layout flips.
   /// </summary>
   public void ModifyBlade()
   {
      if(mTimeSinceModifySelected > 1f)
      {
         mTimeSinceModifySelected = 0;

         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().SeparateBlade();
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);

         AudioManager.Instance.PlayCue("Audio/Cues/BladeRoom_Modify", 0, true); 
         // Toggles the layout, so a call while already modifying switches back to choose mode
         // without fusing.
         SwitchToModifyBlade(!mIsModifying);
      }
   }

   public void ScanBlade()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).ShowScanBlade();
   }

   /// <summary>
   /// Fuses without saving; FuseStarted runs as the callback. The timer reset blocks taps for a
   /// second.
   /// </summary>
   public void Cancel()
   {
      mTimeSinceModifySelected = 0;     
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().FuseBlade(true, FuseStarted);
   }

   /// <summary>
   /// The flag makes FuseStarted save the blade before switching the layout back.
   /// </summary>
   public void Save()
   {
      mNeedToSave = true;        
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().FuseBlade(false, FuseStarted);
   }
      
   public void Store()
   {
      ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).ShowStore();
   }

   /// <summary>
   /// In modify mode Back cancels the modification instead of leaving the screen.
   /// </summary>
   public void Back()
   {
      if(model.State == "chooseBlade")
      {
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GoBack();
      }
      else
      {
         Cancel();
      }
   }

   public void CloseJoinMultiplayer()
   {
      battleModeSelect.Close();
   }

   /// <summary>
   /// Hiding the lounge does not touch input here; the lounge's close event re-enables it through
   /// OnMultiPlayerLoungeClose.
   /// </summary>
   public void ShowHostMultiplayer(bool show, bool isHosting)
   {
      if(show == true)
      {
         multiplayerLounge.SetIsHosting(isHosting);
         multiplayerLounge.Open(); 
         InputEnabled = false;
      }
      else
      {
         multiplayerLounge.Close();
      }
   }

   private void OnMultiPlayerLoungeClose()
   {
      InputEnabled = true;
   }

   /// <summary>
   /// Shows a localized prompt; its close listener is removed again in
   /// OnMultiplayerErrorPromptClose.
   /// </summary>
   private void OnMultiplayerHostCancel()
   {
      string header = Translator.Instance.Token("multiplayer_host_cancelled_headline").ToUpper();
      string message = Translator.Instance.Token("multiplayer_host_cancelled_paragraph");
      multiplayerErrorPrompt.Init(header, message);
      multiplayerErrorPrompt.dispatch.AddEventListener("close", OnMultiplayerErrorPromptClose);      
      multiplayerErrorPrompt.Open();
      InputEnabled = false;
   }

   /// <summary>
   /// Only clients react; the host returns at once. The lounge and battle mode select are closed
   /// before the prompt opens.
   /// </summary>
   private void OnMultiplayerConnectionFail()
   {
      if(NetworkConnectionManager.Instance.IsServer())
         return;

      ShowHostMultiplayer(false, false);
      battleModeSelect.Close();

      // Fixed English text, unlike the translated host-cancel prompt.
      string header = "CONNECTION FAILED";
      string message = "Failed to connect with host.";
      multiplayerErrorPrompt.Init(header, message);
      multiplayerErrorPrompt.dispatch.AddEventListener("close", OnMultiplayerErrorPromptClose);      
      multiplayerErrorPrompt.Open();
      InputEnabled = false;
   }

   /// <summary>
   /// Removes its own listener so each prompt opening pairs with one removal.
   /// </summary>
   private void OnMultiplayerErrorPromptClose()
   {
      multiplayerErrorPrompt.dispatch.RemoveEventListener("close", OnMultiplayerErrorPromptClose);     
      InputEnabled = true;
   }

   #region Tutorial
   /// <summary>
   /// Layers the screen by sibling order: the dimmer is moved to the top, then the page above it,
   /// then the highlight above the page. The dimmer fades in only when it was hidden, so stepping
   /// between pages does not fade again; a null page hides the dimmer.
   /// </summary>
   private void SwitchTo(GameObject tutorialPage, GameObject highlightObject,  TutorialState newState)
   {
      tutorialDimmer.transform.SetAsLastSibling();

      if(tutorialPage != null)
      {
         tutorialPage.transform.SetAsLastSibling();

         if(tutorialDimmer.gameObject.activeSelf == false)
         {
            tutorialDimmer.alpha = 0;
            tutorialDimmer.gameObject.SetActive(true);
            tutorialDimmer.gameObject.FadeIn(0.33f, EaseMode.In, EaseType.Quadratic, 0);        
         }

         if(highlightObject != null)
         {
            highlightObject.transform.SetAsLastSibling();
         }         
      }
      else
      {
         tutorialDimmer.gameObject.SetActive(false);
      }

      // All nine pages are hidden before the target one is shown, so at most one page is visible.
      welcomeTutorial.SetActive(false);
      bladeTypeTutorial.SetActive(false);
      statsTutorial.SetActive(false);
      storeTutorial.SetActive(false);
      battleHistoryTutorial.SetActive(false);
      scanTutorial.SetActive(false);
      battleTutorial.SetActive(false);
      modifyTutorial.SetActive(false);
      continueTutorial.SetActive(false);

      if(tutorialPage != null)
      {
         tutorialPage.SetActive(true);
      }

      tutorialState = newState;
   }

   /// <summary>
   /// Input goes off first; only the no-tutorial fall-through and the Continue case turn it back on
   /// here.
   /// </summary>
   public void NextTutorialPage()
   {
      InputEnabled = false;

      switch(tutorialState)
      {
         case TutorialState.None:
            // An unfinished first battle starts the full sequence; otherwise an unfinished
            // continue step shows its single page.
            if(PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.FirstBattle) == false)
               SwitchTo(welcomeTutorial, null, TutorialState.Welcome);
            else if(PlayerSaveDataManager.Instance.HasCompletedTutorialPart(TutorialFlags.ContinueAfterBattle) == false)
               SwitchTo(continueTutorial, null, TutorialState.Continue);
            else
               InputEnabled = true;
            break;

         case TutorialState.Welcome:
            SwitchTo(bladeTypeTutorial, null, TutorialState.BladeType);
            break;

         case TutorialState.BladeType:
            // The stats panel is raised above the dimmer so it shows through as the highlighted
            // element.
            SwitchTo(statsTutorial, stats.gameObject, TutorialState.Stats);
            break;

         case TutorialState.Stats:
            // Stats moves back to the first sibling, under the dimmer, before the store page.
            stats.gameObject.transform.SetAsFirstSibling();
            SwitchTo(storeTutorial, null, TutorialState.Store);
            break;

         case TutorialState.Store:
            SwitchTo(battleHistoryTutorial, null, TutorialState.BattleHistory);
            break;

         case TutorialState.BattleHistory:
            SwitchTo(scanTutorial, null, TutorialState.Scan);
            break;

         case TutorialState.Scan:
            SwitchTo(battleTutorial, null, TutorialState.Battle);
            break;

         case TutorialState.Battle:
            // launch the battle
            ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).PlayTutorial();
            // Pages and dimmer are cleared after the tutorial battle is started.
            SwitchTo(null, null, TutorialState.None);
            break;

         case TutorialState.Modify:
            // The flag is saved to disk at once rather than on exit.
            PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.ConfiguredBlade);
            PlayerSaveDataManager.Instance.SavePlayerData();
            SwitchTo(null, null, TutorialState.None);
            break;

         case TutorialState.Continue:
            PlayerSaveDataManager.Instance.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
            PlayerSaveDataManager.Instance.SavePlayerData();
            SwitchTo(null, null, TutorialState.None);
            InputEnabled = true;
            break;
      }
   }
   #endregion

   /// <summary>
   /// Switches between choose and modify layouts. mIsModifying is set only after the switch, so the
   /// final UpdateStatBars(false) sees the new mode and draws bars without animation.
   /// </summary>
   private void SwitchToModifyBlade(bool modify)
   {
      bool chooseBlade = !modify;

      if(chooseBlade == true)
      {
         stats.Open();
         model.State = "chooseBlade";
         headline.ShowPanel();
         middlePartSelector.Close();
         bottomPartSelector.Close();

         // Selectors are filled with the current parts while closed so they open with the right
         // content.
         middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName, model.CurrentBlade.middle.Level);
         bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName, model.CurrentBlade.bottom.Level);

         TopVariants.gameObject.SetActive(false);
         MiddleVariants.gameObject.SetActive(false);
         BottomVariants.gameObject.SetActive(false);

         // Icons are set again at the end after the baseline is re-read, so the last call reflects
         // fresh stats.
         Icons.Reset();
         UpdateTypeIcons();
         modifyStats.Close();
         bladeSelector.Open();
         historyPanel.Open();

         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mCurrentBladeStats);
         UpdateTypeIcons();
      }
      else
      {
         stats.Close();
         model.State = "modifyBlade";
         // Modify icons use the stats read on the next line's call, taken before any part swap.
         modifyIcons.Reset();
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentStats(mModifiedBladeStats);
         UpdateModifyIcons();
         headline.HidePanel();
         middlePartSelector.Open();
         bottomPartSelector.Open();         
         
         TopVariants.gameObject.SetActive(true);
         MiddleVariants.gameObject.SetActive(true);
         BottomVariants.gameObject.SetActive(true);

         // Variant groups are built from the parts currently on the blade.
         TopVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop());
         MiddleVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentMiddle());        
         BottomVariants.Initialize(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentBottom());

         modifyStats.Open();
         bladeSelector.Close();
         historyPanel.Close();
      }

      mIsModifying = modify;

      UpdateStatBars(false);
   }

   /// <summary>
   /// Callback passed to FuseBlade. A pending save happens first, the flag is cleared, then the
   /// layout flips and ChangeBlade notifies listeners.
   /// </summary>
   private void FuseStarted()
   {
      if(mNeedToSave)
      {
         ((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().SaveCurrentBlade();
         mNeedToSave = false;
      }

      SwitchToModifyBlade(!mIsModifying);
      model.ChangeBlade();
   }

   /// <summary>
   /// Refreshes the side panels for the selected slot; an empty slot (null) skips every update.
   /// </summary>
   private void onBladeChange()
   {
      int slotIndex = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetCurrentBladeSlotIndex();

      if(PlayerSaveDataManager.Instance.GetBladeSlot(slotIndex) != null)
      {
         PlayerSaveDataManager.BladeSlot slot = PlayerSaveDataManager.Instance.GetBladeSlot(slotIndex);

         avatarTrackButton.UpdateStatus(slot);

         string spirit = BladeManager.Instance.GetBladeTop(PlayerSaveDataManager.Instance.GetBladeSlot(slotIndex).mTop).SpiritThumb;
         // The spirit image is reloaded only when the thumbnail differs.
         if(historyPanel.CurrentSpirit != spirit)
         {
            historyPanel.UpdateSpirit(spirit);
         }         
         historyPanel.UpdateContent(slot);
         UpdateStatBars(true);

         headline.ChangeContent();
         middlePartSelector.UpdateContent(model.CurrentBlade.middle.PartName, model.CurrentBlade.middle.Level);
         bottomPartSelector.UpdateContent(model.CurrentBlade.bottom.PartName, model.CurrentBlade.bottom.Level);
      }
   }

   /// <summary>
   /// Picks the chosen blade's type from lead = 2·stat minus the other two, checked in order
   /// attack, defense, stamina, with 0.2 as the margin. Example: A=0.6, D=0.4, S=0.3 gives
   /// 1.2−0.7=0.5, attack. A=0.5, D=0.45, S=0.45 gives leads 0.1, −0.05 and −0.05, so balanced.
   /// </summary>
   private void UpdateTypeIcons()
   {
      float lead = mCurrentBladeStats.Attack - mCurrentBladeStats.Defense + (mCurrentBladeStats.Attack - mCurrentBladeStats.Stamina);

      if(lead > 0.2f)
      {
         Icons.SetAsAttack();
         return;
      }

      lead = mCurrentBladeStats.Defense - mCurrentBladeStats.Attack + (mCurrentBladeStats.Defense - mCurrentBladeStats.Stamina);

      if(lead > 0.2f)
      {
         Icons.SetAsDefense();
         return;
      }

      lead = mCurrentBladeStats.Stamina - mCurrentBladeStats.Attack + (mCurrentBladeStats.Stamina - mCurrentBladeStats.Defense);

      if(lead > 0.2f)
      {
         Icons.SetAsStamina();
         return;
      }

      Icons.SetAsBalanced();
   }

   /// <summary>
   /// Same rule as UpdateTypeIcons, applied to the modified snapshot and shown on modifyIcons.
   /// </summary>
   private void UpdateModifyIcons()
   {
      float lead = mModifiedBladeStats.Attack - mModifiedBladeStats.Defense + (mModifiedBladeStats.Attack - mModifiedBladeStats.Stamina);

      if(lead > 0.2f)
      {
         modifyIcons.SetAsAttack();
         return;
      }

      lead = mModifiedBladeStats.Defense - mModifiedBladeStats.Attack + (mModifiedBladeStats.Defense - mModifiedBladeStats.Stamina);

      if(lead > 0.2f)
      {
         modifyIcons.SetAsDefense();
         return;
      }

      lead = mModifiedBladeStats.Stamina - mModifiedBladeStats.Attack + (mModifiedBladeStats.Stamina - mModifiedBladeStats.Defense);

      if(lead > 0.2f)
      {
         modifyIcons.SetAsStamina();
         return;
      }

      modifyIcons.SetAsBalanced(); 
   }

   /// <summary>
   /// A left swipe is passed on as prev=true.
   /// </summary>
   private void HandleLeftSwipe(Vector2 pos)
   {
      HandleSwipe(pos.x, pos.y, true);
   }

   private void HandleRightSwipe(Vector2 pos)
   {
      HandleSwipe(pos.x, pos.y, false);
   }

   /// <summary>
   /// Taps within one second of a toggle are ignored. Choose mode: a central box, x 40–60% and y
   /// 30–60%, separates the blade; on 1080×1920 that is x 432–648, y 576–1152. Modify mode: a box
   /// at y 50–75% cancels, but only while the blade is not fused.
   /// </summary>
   private void HandleTap(Vector2 pos)
   {
      if(mTimeSinceModifySelected > 1f)
      {
         if(mIsModifying == false)
         {
            if(pos.y > Screen.height * 0.3f && pos.y < Screen.height * 0.6f &&
               pos.x > Screen.width * 0.4f && pos.x < Screen.width * 0.6f)
            {
               ModifyBlade();
            }
         }
         else
         {
            if(((ChooseBladesState) GameStateManager.Instance.GetCurrentState()).GetChooseBlade().IsFused() == false &&
               pos.y > Screen.height * 0.5f && pos.y < Screen.height * 0.75f &&
               pos.x > Screen.width * 0.4f && pos.x < Screen.width * 0.6f)
            {
               Cancel();
            }
         }
      }
   }

   /// <summary>
   /// In modify mode the touch side picks the part: the right half cycles the bottom part, the left
   /// half the middle part, with right swipes going next. In choose mode a left swipe goes to the
   /// next blade and a right swipe to the previous one.
   /// </summary>
   private void HandleSwipe(float x, float y, bool prev)
   {
      if(mIsModifying == true)
      {
         // A swipe exactly on the midline counts as the right half.
         float midX = Screen.width * 0.5f;

         if(x >= midX)
         {
            if(prev == false)
               NextBottom();
            else
               PrevBottom();
         }
         else
         {
            if(prev == false)
               NextMiddle();
            else
               PrevMiddle();
         }
      }
      else
      {
         if(prev == true)
            NextBlade();
         else
            PrevBlade();
      }
   }
}
