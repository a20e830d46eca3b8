// The host's part: builds in code the scene the engine would load (objects, prefabs, their fields
// and persistent listeners, and the flow controller). No layout or art.
using System;
using System.Linq;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using com.evnetec.infra.audio;
using com.evnetec.infra.audio.ui;
using com.evnetec.infra.component;
using com.evnetec.infra.core;
using com.evnetec.infra.store;
using com.evnetec.infra.tutorial.data;
using com.evnetec.infra.ui;
using com.evnetec.infra.ui.bubble;
using com.evnetec.infra.ui.component;
using com.evnetec.infra.ui.component.splash;
using com.evnetec.infra.ui.popup;
using com.evnetec.infra.util;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.Assets.Scripts.UI.Component;
using com.evnetec.smartturns.core;
using com.evnetec.smartturns.debug;
using com.evnetec.smartturns.debug.Debug;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.level.board;
using com.evnetec.smartturns.market;
using com.evnetec.smartturns.mode;
using com.evnetec.smartturns.state;
using com.evnetec.smartturns.store;
using com.evnetec.smartturns.tutorial;
using com.evnetec.smartturns.ui.component;
using com.evnetec.smartturns.ui.popup;
using Navigation = com.evnetec.smartturns.ui.Navigation;

namespace Host
{
    /// <summary>
    /// The scene's objects the host reads or drives.
    /// </summary>
    public class HostScene
    {
        /// <summary>
        /// The flow's owner; Driver reads the current state name from its StateMachine, the
        /// Animator whose controller Build fills in last.
        /// </summary>
        public Game       Game;
        /// <summary>
        /// The one Level object, shared by the game, the victory popup's Next button and Driver,
        /// which checks IsPlaying and reads its non-public TargetGrid field by reflection to draw
        /// the target grid.
        /// </summary>
        public Level      Level;
        /// <summary>
        /// Handed to the game's setup data as PopupRoot; Driver treats its active children as the
        /// open popups, the last child as the newest.
        /// </summary>
        public Transform  PopupRoot;
        /// <summary>
        /// Driver.Tap reads this object's scale as the column and row counts and its position as
        /// the grid's centre, then calls Touch with a pointer position it works out from them.
        /// </summary>
        public GridInput  Input;
        /// <summary>
        /// Driver prints its time once Ready is set, or "failed" when Success is false.
        /// </summary>
        public ServerTime ServerTime;
        /// <summary>
        /// Assigned inside the setup-data initializer in Build; Driver prints its clip name while
        /// it plays.
        /// </summary>
        public AudioSource MusicSource;
    }

    /// <summary>
    /// Builds the whole scene in code. _prefabs and _trigger are static and are set early in Build,
    /// so every popup builder must run after that point; a second Build overwrites both.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// The same value is given to EngineHost.ActiveSceneName and to the loader state's
        /// SceneName.
        /// </summary>
        public const string SceneName = "Main";

        /// <summary>
        /// An inactive holder for templates: the block, every popup and the icon rows. Copies made
        /// at run time carry "(Clone)" in their names, which Driver and Program strip or skip.
        /// </summary>
        private static Transform _prefabs;
        /// <summary>
        /// The target of every persistent listener that calls TriggerState with "play" or "exit".
        /// It is created before any popup is built, since those listeners take the object when they
        /// are added.
        /// </summary>
        private static StateMachineTrigger _trigger;

        /// <summary>
        /// Resets the engine and builds a fresh scene; a null time server leaves the check off.
        /// </summary>
        public static HostScene Build( string dataPath, string timeServer )
        {
            // The resets come before the first GameObject is made, so nothing built below is
            // created into the previous engine state; Program calls Build once per run.
            EngineHost.Reset();
            Advertisement.ResetStandIn();
            BannerView.ResetStandIn();
            Analytics.ResetStandIn();
            Billing.ResetStandIn();
            // Program passes its --data folder here, a folder under the temp path by default.
            EngineHost.PersistentDataPath = dataPath;
            EngineHost.ActiveSceneName    = SceneName;

            var scene = new HostScene();
            var root  = new GameObject( "Scene" );
            // The root stays inactive while components are added and their fields set, and is
            // switched on only at the end, so no component under it runs with its fields still
            // empty.
            root.SetActive( false );
            _prefabs = Obj( "Prefabs", root.transform ).transform;
            // This holder is inactive itself, so it stays inactive after the root is switched on
            // and its templates stay off.
            _prefabs.gameObject.SetActive( false );

            var gameObject = Obj( "Game", root.transform );
            var canvas     = Obj( "Canvas", root.transform ).transform;
            // Created before any popup builder, because the splash, victory, lose and game-over
            // popups add listeners that point at it.
            _trigger = Add<StateMachineTrigger>( Obj( "StateMachineTrigger", root.transform ) );

            var background = Obj( "Background", canvas );
            // The "Background" tag is what Driver's colour line matches against the theme's
            // element tags.
            Add<Image>( background ).tag = "Background";
            background.SetActive( false );
            var banner = Obj( "Banner", canvas );
            // Fields writes the Banner's LayoutElement and Height by name, so they may be
            // non-public.
            Fields( Add<Banner>( banner ), "LayoutElement", Add<LayoutElement>( banner ), "Height", 50 );

            scene.PopupRoot = Obj( "Popups", canvas ).transform;
            // The store popup is built once and shared: the level's turn-back popup, the mode
            // menu, level selection and both heart popups all point at this same instance.
            var store = BuildStorePopup();
            var level = BuildLevel( canvas, scene, store );
            scene.Level = level;

            // Game is added after the level exists, so its Level can be set straight away.
            var game = Add<Game>( gameObject );
            scene.Game = game;
            game.StateMachine = Add<Animator>( gameObject );
            game.Level        = level;
            // Stages takes the same four names as the music clips made below, so each stage has a
            // clip of that name.
            game.Music        = Fields( Add<BackgroundMusic>( gameObject ), "InGameFadeDuration", 1f, "InGameVolume", 0.6f,
                "MenuFadeDuration", 1f, "MenuVolume", 1f, "Stages", Music, "LevelsToChangeMusic", 5 );
            game.CoinMarket   = Add<CoinMarket>( gameObject );
            game.CoinMarket.HeartPrice = 30;
            game.ThemeMarket  = Add<ThemeMarket>( gameObject );
            game.Store        = Add<Store>( gameObject );
            // These IDs match the IDs given to the store popup's product objects in
            // BuildStorePopup. "Remove Ads" gives no coins, so its amount is 0.
            game.Store.Products = new[]
            {
                Product( "Coin Pack 1", 100, 0.99m ), Product( "Coin Pack 2", 500, 3.99m ),
                Product( "Coin Pack 3", 1200, 7.99m ), Product( "Remove Ads", 0, 2.99m )
            };
            game.Background = background;

            game.VideoAd = Fields( Add<VideoAd>( gameObject ), "Popup", BuildRewardPopup() );
            // Fields is used because SetupData is set by name, public or not. Clips are made from
            // the Music and Sounds names (60 s and 0.5 s), so the names Driver reports are these
            // strings.
            Fields( game, "SetupData", new FlipflopSetupData
            {
                PopupRoot         = scene.PopupRoot,
                ConfirmationPopup = BuildConfirmationPopup(),
                MusicSource       = scene.MusicSource = Add<AudioSource>( Obj( "MusicSource", gameObject.transform ) ),
                SoundSource       = Add<AudioSource>( Obj( "SoundSource", gameObject.transform ) ),
                MusicClips        = Array.ConvertAll( Music, name => AudioClip.Create( name, 60f ) ),
                SoundClips        = Array.ConvertAll( Sounds, name => AudioClip.Create( name, 0.5f ) )
            } );

            // One bubble popup is shared by the tutorial and the mode menu, whose Challenge button
            // is given bubble data.
            var bubble = BuildBubblePopup();
            Fields( Add<Tutorial>( Obj( "Tutorial", root.transform ) ), "Tutorials", Resources.Load<TutorialDataList>( "tutorials" ), "Popup", bubble );

            var navigation = Obj( "Navigation", root.transform );
            Add<Navigation>( navigation );
            // Escape is the key Driver.Back presses; this shortcut turns it into a "Back" message
            // on the Navigation object.
            var shortcut = Add<KeyboardShortcut>( navigation );
            shortcut.Key     = KeyCode.Escape;
            shortcut.Message = "Back";

            var debug = Obj( "Debug", root.transform );
            Add<MusicDebug>( debug ).Musics = Music;
            Add<DebugStuff>( debug ).LabelStyle = new GUIStyle { fixedWidth = 100, fixedHeight = 20 };

            scene.ServerTime = Add<ServerTime>( Obj( "ServerTime", root.transform ) );
            scene.ServerTime.Address      = timeServer;
            // With no server address the check is left off, so Ready and the "server time" line in
            // Driver depend on a server being given.
            scene.ServerTime.CheckOnAwake = timeServer != null;

            // The flow is built last because it needs the level, the store and the bubble, and it
            // builds the remaining popups itself; it is in place before the root is switched on.
            game.StateMachine.runtimeAnimatorController = BuildFlow( level, store, bubble );

            // Switching the root on starts every component built above, with all fields and
            // listeners already set.
            root.SetActive( true );
            return scene;
        }

        /// <summary>
        /// Used for the music stages, the music debug list and the music clips' names.
        /// </summary>
        private static readonly string[] Music  = { "menu", "level1", "level2", "level3" };
        /// <summary>
        /// The sound IDs passed below ("turn", "turn_back", "win", "lose", "button", "cancel",
        /// "coins") are all among these clip names.
        /// </summary>
        private static readonly string[] Sounds = { "turn", "turn_back", "win", "lose", "button", "cancel", "coins", "star.1", "star.2", "star.3" };

        #region Flow

        /// <summary>
        /// The game's flow. Each state is an Animator state with a length and its behaviours, and
        /// transitions fire on a trigger, a parameter value, or at the end of the state. Program
        /// runs frames until the state name is "menu" or 20 s have passed.
        /// </summary>
        private static RuntimeAnimatorController BuildFlow( Level level, Popup store, BubblePopup bubble )
        {
            var c = new RuntimeAnimatorController();
            var loader    = c.AddState( "loader", 0f, new SceneLoaderState { SceneName = SceneName } );
            var splash    = c.AddState( "splash", 0f, new PopupState { Popup = BuildSplashPopup() } );
            var services  = c.AddState( "services", 0f, new ServicesState { Popup = BuildServicesPopup() } );
            // The menu state has two behaviours: one for the not-playing music and one that opens
            // the mode popup.
            var menu      = c.AddState( "menu", 0f, new NotPlayingState { PlayMusic = true }, new PopupState { Popup = BuildModePopup( store, bubble ) } );
            var selection = c.AddState( "level selection", 0f, new PopupState { Popup = BuildLevelSelectionPopup( store ) } );
            var play      = c.AddState( "level", 0f, new LevelState() );
            // Only victory, lose and game over set CloseOnExit on their popups.
            var victory   = c.AddState( "victory", 0f, new VictoryState(), new PopupState { Popup = BuildVictoryPopup( level ), CloseOnExit = true } );
            var ad        = c.AddState( "interstitial", 0f, new InterstitialAdState() );
            var lose      = c.AddState( "lose", 0f, new PopupState { Popup = BuildLosePopup( store ), CloseOnExit = true } );
            var gameOver  = c.AddState( "game over", 0f, new PopupState { Popup = BuildGameOverPopup(), CloseOnExit = true } );
            // The only state with a length: 0.1 s, after which its end-of-state transition returns
            // to the menu.
            var exit      = c.AddState( "level exit", 0.1f, new LevelExitState() );

            // The loader has length 0, so its end-of-state transition can move on to the splash at
            // once.
            c.AddTransition( loader, splash, atEnd: true );
            // "play" here comes from the splash popup's OnClose listener added in
            // BuildSplashPopup.
            c.AddTransition( splash, services, trigger: "play" );
            c.AddTransition( services, menu, trigger: "play" );
            // Both menu transitions use "play"; the "game mode" int picks between them. With it
            // equal to (int)GameModes.Classic the flow goes to level selection, and with Challenge
            // it goes straight to the level.
            c.AddTransition( menu, selection, trigger: "play", intParam: "game mode", intValue: (int)GameModes.Classic );
            c.AddTransition( menu, play, trigger: "play", intParam: "game mode", intValue: (int)GameModes.Challenge );
            c.AddTransition( selection, play, trigger: "play" );
            c.AddTransition( selection, menu, trigger: "exit" );
            c.AddTransition( play, victory, trigger: "win" );
            c.AddTransition( play, lose, trigger: "lose" );
            c.AddTransition( play, gameOver, trigger: "game over" );
            c.AddTransition( play, exit, trigger: "exit" );
            // After a win, "play" passes through the interstitial state, whose "exit" leads back
            // into the level. So "exit" there means something other than "exit" from the level
            // itself, which goes to level exit.
            c.AddTransition( victory, ad, trigger: "play" );
            c.AddTransition( victory, exit, trigger: "exit" );
            c.AddTransition( ad, play, trigger: "exit" );
            c.AddTransition( lose, play, trigger: "play" );
            c.AddTransition( lose, exit, trigger: "exit" );
            c.AddTransition( gameOver, exit, trigger: "exit" );
            c.AddTransition( exit, menu, atEnd: true );
            return c;
        }

        /// <summary>
        /// A turn controller: the "turn" trigger plays a state of the given length with one event.
        /// </summary>
        private static RuntimeAnimatorController TurnController( float eventTime, string function )
        {
            // Both uses last 0.3 s. The block fires its event at 0.15 s, halfway through, and the
            // turn animator fires at 0.3 s, the end of the turn.
            var c    = new RuntimeAnimatorController();
            var idle = c.AddState( "idle", 0f );
            var turn = c.AddState( "turn", 0.3f );
            turn.AddEvent( eventTime, function );
            c.AddTransition( idle, turn, trigger: "turn" );
            // Once the state ends it returns to idle, so a later "turn" trigger can play it again.
            c.AddTransition( turn, idle, atEnd: true );
            return c;
        }

        #endregion

        #region Level

        private static Level BuildLevel( Transform canvas, HostScene scene, Popup store )
        {
            var levelObject = Obj( "Level", canvas );
            // Starts inactive. Its children are wired here, but the level is switched on only by
            // code that runs later.
            levelObject.SetActive( false );
            var t = levelObject.transform;

            var block = Obj( "Block", _prefabs );
            var blockImage = Add<Image>( block );
            // Blocks are tagged here, but Driver's colour lookup goes by a block's Side rather
            // than by this tag.
            block.tag = ColorTheme.Colors.Block;
            var blockAnimator = Add<Animator>( block );
            blockAnimator.runtimeAnimatorController = TurnController( 0.15f, "AnimationSetSide" );
            var blockPrefab = Fields( Add<Block>( block ), "Image", blockImage, "Animator", blockAnimator );

            // Both grids copy the same block template and differ in size (300 and 500) and in
            // their block ID prefix.
            var targetGrid = Fields( Add<GridView>( Size( Obj( "TargetGrid", t ), 300 ) ), "BlockPrefab", blockPrefab, "BlockIDPrefix", "Target" );
            var playerView = Fields( Add<GridView>( Size( Obj( "PlayerGrid", t ), 500 ) ), "BlockPrefab", blockPrefab, "BlockIDPrefix", "Player" );
            // Driver.Tap works with this size of 100. Cell (row, col) maps to ((col + 0.5)/cols −
            // 0.5)·100 across and the opposite sign of the same for rows, then is multiplied by
            // the scale. For example, cell 0,0 at a scale of 4×4 lands at −150, +150 from the
            // input's position.
            var input = Add<GridInput>( Size( Obj( "GridInput", t ), 100 ) );
            scene.Input = input;

            var turnObject = Obj( "TurnAnimator", t );
            var turnAnimatorComponent = Add<Animator>( turnObject );
            turnAnimatorComponent.runtimeAnimatorController = TurnController( 0.3f, "AnimationFinished" );
            var turnAnimator = Fields( Add<TurnAnimator>( turnObject ), "Animator", turnAnimatorComponent, "TurnSound", "turn", "TurnBackSound", "turn_back" );

            // Only the player grid gets a controller, wired to the input and the turn animator;
            // the target grid is only a view.
            var playerGrid = Add<GridController>( playerView.gameObject );
            Fields( playerGrid, "View", playerView, "GridInput", input, "TurnAnimator", turnAnimator );

            // The finish colour starts with alpha 0.
            var finish = Fields( Add<FinishAnimation>( Obj( "FinishAnimation", t ) ), "Color", new Color( 0.2f, 0.2f, 0.2f, 0f ),
                "WinSound", "win", "LoseSound", "lose" );

            // Added before its fields are set, because the Pause button below needs it as a
            // listener target.
            var level = Add<Level>( levelObject );

            var turnBack = Obj( "TurnBack", t );
            // The Undo button opens the turn-back popup through a PopupOpener on the same object.
            var turnBackButton = Button( turnBack.transform, "Undo", "Undo", Opener( turnBack, BuildTurnBackPopup( store ) ), "OpenPopup" );
            var highlight = Add<Animator>( Obj( "Highlight", turnBack.transform ) );
            var turnBackComponent = Fields( Add<TurnBackButton>( turnBack ), "Button", turnBackButton, "HighlightAnimator", highlight );

            var challengePanel = Add<ChallengeMovesLeftPanel>( Obj( "ChallengeMoves", t ) );
            challengePanel.MovesLabel = Text( challengePanel.transform, "Moves" );
            challengePanel.TitleLabel = Text( challengePanel.transform, "Title" );
            var classicPanel = Add<ClassicMovesLeftPanel>( Obj( "ClassicMoves", t ) );
            classicPanel.MovesLabel = Text( classicPanel.transform, "Moves" );
            classicPanel.TitleLabel = Text( classicPanel.transform, "Title" );
            // Only the classic panel has star images, made from these three names.
            classicPanel.Stars = new[] { "Star1", "Star2", "Star3" }.Select( name => Image( classicPanel.transform, name ).gameObject ).ToArray();

            Button( t, "Pause", "Pause", level, "Pause" );

            // Field names are plain strings; one that matches no field throws
            // MissingFieldException when Build runs, not later in play.
            Fields( level, "TargetGrid", targetGrid, "Input", input, "PlayerGrid", playerGrid, "PausePopup", BuildPausePopup(),
                "TurnAnimator", turnAnimator, "FinishAnimation", finish, "LevelPresentationPopup", BuildPresentationPopup(),
                "TurnBackButton", turnBackComponent,
                "MovesLeftPanels", new MovesLeftPanel[] { challengePanel, classicPanel } );
            return level;
        }

        #endregion

        #region Popups

        /// <summary>
        /// Every popup is a template under _prefabs with a "Background"-tagged image and a
        /// CanvasGroup. Driver multiplies alphas up through canvas groups, so a popup fading below
        /// 0.5 drops out of the printed screen.
        /// </summary>
        private static T NewPopup<T>( string name, bool closable = true ) where T : Popup
        {
            var go = Obj( name, _prefabs );
            Add<Image>( go ).tag = "Background";
            var popup = Add<T>( go );
            popup.ClosableByNavigation = closable;
            Fields( popup, "CanvasGroup", Add<CanvasGroup>( go ) );
            return popup;
        }

        private static void CloseButton( Popup popup )
        {
            // Named "Close" with the label "X", so "press Close" and "press X" both find it, and
            // Driver lists it as "[Close: X]".
            Button( popup.transform, "Close", "X", popup, "Close" );
        }

        private static SplashPopup BuildSplashPopup()
        {
            var popup  = NewPopup<SplashPopup>( "SplashPopup", false );
            var splash = Add<SplashAnimation>( Obj( "Splash", popup.transform ) );
            var block  = Obj( "Block", splash.transform );
            Add<Image>( block );
            splash.Block = (RectTransform)block.transform;
            splash.InitialDelay = 0.5f;
            splash.FinalDelay   = 0.5f;
            popup.Splash = splash;
            // Closing the splash sends "play", which moves the flow from splash to services.
            popup.OnClose.AddPersistentListener( _trigger, "TriggerState", "play" );
            return popup;
        }

        private static ServicesLoadingPopup BuildServicesPopup()
        {
            var popup = NewPopup<ServicesLoadingPopup>( "ServicesLoadingPopup", false );
            var loading = Add<LoadingAnimation>( Obj( "Loading", popup.transform ) );
            var block = Obj( "Block", loading.transform );
            Add<Image>( block );
            loading.Block          = (RectTransform)block.transform;
            loading.Duration       = 0.3f;
            loading.Delay          = 0.1f;
            loading.Block1ColorTag = ColorTheme.Colors.Block;
            loading.Block2ColorTag = ColorTheme.Colors.BlockTwo;
            Text( popup.transform, "Message", "Signing in..." );
            popup.LoadingAnimation = loading;
            return popup;
        }

        private static SmartTurnsConfirmationPopup BuildConfirmationPopup()
        {
            var popup    = NewPopup<SmartTurnsConfirmationPopup>( "ConfirmationPopup" );
            // The template has an empty label and is switched off. Driver only finds and lists
            // active buttons, so the template itself never shows.
            var template = Button( popup.transform, "Button", "" );
            Add<ButtonSound>( template.gameObject ).SoundID = "button";
            template.gameObject.SetActive( false );
            Fields( popup, "MessageLabel", Text( popup.transform, "Message" ), "ButtonTemplate", template, "CancelSound", "cancel" );
            return popup;
        }

        private static BubblePopup BuildBubblePopup()
        {
            var popup = NewPopup<BubblePopup>( "BubblePopup", false );
            Add<Animator>( popup.gameObject );
            var background = Add<Image>( Obj( "Shade", popup.transform ) );
            // The shade's alpha is 0, below Driver's 0.5 opacity cut, so it is never listed.
            background.color = new Color( 0f, 0f, 0f, 0f );
            // "set_Finished" is the setter of a Finished property, called with true; both the Next
            // and Target buttons finish the bubble the same way.
            var locker    = Button( popup.transform, "Next", "Next", popup, "set_Finished", true );
            var clickable = Button( popup.transform, "Target", "Target", popup, "set_Finished", true );

            var bubbleObject = Obj( "Bubble", popup.transform );
            var arrow = Obj( "Arrow", bubbleObject.transform );
            var positions = new RectTransform[ 4 ];
            for( var i = 0; i < 4; i++ )
                positions[ i ] = (RectTransform)Obj( "ArrowPosition" + i, bubbleObject.transform ).transform;
            var bubble = Fields( Add<Bubble>( bubbleObject ), "CanvasGroup", Add<CanvasGroup>( bubbleObject ), "Arrow", arrow.transform,
                "Label", Text( bubbleObject.transform, "Text" ), "ArrowPositions", positions );

            Fields( popup, "Background", background, "InputLocker", locker, "Clickable", clickable.transform, "Bubble", bubble );
            return popup;
        }

        private static ModeSelectionPopup BuildModePopup( Popup store, BubblePopup bubble )
        {
            var popup = NewPopup<ModeSelectionPopup>( "ModeSelectionPopup", false );
            var t = popup.transform;

            var classic = Add<ModeSelectionButton>( Obj( "ClassicMode", t ) );
            classic.Mode   = GameModes.Classic;
            // No listener is added to the Classic and Challenge buttons here; each is handed to
            // its mode button component.
            classic.Button = Button( classic.transform, "Classic", "Classic" );

            var challenge = Add<ChallengeButton>( Obj( "ChallengeMode", t ) );
            challenge.Mode       = GameModes.Challenge;
            challenge.Button     = Button( challenge.transform, "Challenge", "Challenge" );
            challenge.LockedIcon = Image( challenge.Button.transform, "Locked" ).gameObject;
            challenge.PopupData  = new BubblePopupData { ArrowPosition = BubbleArrowPosition.Bottom, ShowBackground = true, BoxAnchor = new Rect( 0.5f, 0.5f, 0f, 0f ) };
            challenge.LoadConfirmationPopup = BuildContinuePopup();

            var themes = Obj( "ThemesButton", t );
            var themesButton = Button( themes.transform, "Themes", "Themes", Opener( themes, BuildThemePopup() ), "OpenPopup" );
            var available = Image( themesButton.transform, "ThemeAvailable" ).gameObject;
            Add<CanvasGroup>( available );
            Add<ThemeAvailableIcon>( available );

            var storeButton = Obj( "StoreButton", t );
            Button( storeButton.transform, "Store", "Store", Opener( storeButton, store ), "OpenPopup" );

            var signIn = Obj( "SignInButton", t );
            // The click calls SignIn on the component that holds the services menu popup.
            Button( signIn.transform, "Services", "Services", Fields( Add<GoogleServicesSigninButton>( signIn ), "GoogleServicesPopup", BuildServicesMenuPopup() ), "SignIn" );

            var share = Button( t, "Share", "Share" );
            Fields( Add<ShareButton>( share.gameObject ), "TitleKey", "share_title", "SubjectKey", "share_subject", "ContentKey", "share_text" );
            var rate = Button( t, "Rate", "Rate" );
            Fields( Add<RateButton>( rate.gameObject ), "AndroidAppID", "com.example.puzzle", "IOSAppID", "123456789" );
            var link = Obj( "LinkButton", t );
            Button( link.transform, "Link", "Link", Fields( Add<GotoURLButton>( link ), "URL", "https://example.com/more-games" ), "Navigate" );
            var help = Obj( "HelpButton", t );
            // The Help button shows the tutorial with the ID "challenge" through this trigger.
            var trigger = Add<TutorialTrigger>( help );
            trigger.TutorialID = "challenge";
            Button( help.transform, "Help", "Help", trigger, "ShowTutorial" );

            popup.BubblePopup = bubble;
            popup.Buttons     = new[] { classic, challenge };
            return popup;
        }

        private static Popup BuildContinuePopup()
        {
            var popup = NewPopup<Popup>( "ChallengeContinuePopup", false );
            var t = popup.transform;
            var continueObject = Obj( "ContinueButton", t );
            var continueButton = Add<ContinueButton>( continueObject );
            continueButton.CurrentLevelLabel = Text( continueObject.transform, "Level" );
            // Close is added after Continue, so it comes second in the button's listener list;
            // Start over below does the same.
            Button( continueObject.transform, "Continue", "Continue", continueButton, "Continue" ).onClick.AddPersistentListener( popup, "Close" );
            var startOver = Obj( "StartOverButton", t );
            Button( startOver.transform, "Start over", "Start over", Add<StartOverButton>( startOver ), "Play" ).onClick.AddPersistentListener( popup, "Close" );
            return popup;
        }

        private static Popup BuildServicesMenuPopup()
        {
            var popup = NewPopup<GoogleServicesPopup>( "GoogleServicesPopup" );
            Button( popup.transform, "Leaderboards", "Leaderboards", popup, "ShowScoreboards" );
            Button( popup.transform, "Achievements", "Achievements", popup, "ShowAchievements" );
            // Signing out also closes the popup through a second listener.
            Button( popup.transform, "Sign out", "Sign out", popup, "SignOut" ).onClick.AddPersistentListener( popup, "Close" );
            CloseButton( popup );
            return popup;
        }

        private static LevelSelectionPopup BuildLevelSelectionPopup( Popup store )
        {
            var popup = NewPopup<LevelSelectionPopup>( "LevelSelectionPopup" );
            var panelObject = Obj( "Levels", popup.transform );
            // Item and button names run from 1 to 10: i = 0 gives "Item1" and "Level1". The labels
            // start empty, so "press Level3" finds a button by its name.
            var items = new LevelSelectionItem[ 10 ];
            for( var i = 0; i < items.Length; i++ )
            {
                var item = Add<LevelSelectionItem>( Obj( "Item" + ( i + 1 ), panelObject.transform ) );
                item.Button = Button( item.transform, "Level" + ( i + 1 ), "" );
                // Passing true finds the label even on an inactive object.
                item.Label  = item.Button.GetComponentInChildren<Text>( true );
                var t = item.Button.transform;
                item.Stars  = new[] { Image( t, "Star1" ), Image( t, "Star2" ), Image( t, "Star3" ) };
                items[ i ] = item;
            }
            var panel = Add<LevelListPanel>( panelObject );
            panel.Items = items;
            Button( popup.transform, "Previous", "<", panel, "PreviousPage" );
            Button( popup.transform, "Next", ">", panel, "NextPage" );
            CloseButton( popup );
            var nextLife = Obj( "NextLife", popup.transform );
            Add<AutoHealthRechargerView>( nextLife ).Label = Text( nextLife.transform, "Countdown" );
            popup.Levels = panel;
            // Each call builds its own heart popup, so level selection and the lose popup each
            // hold a separate one.
            popup.HeartPurchasingPopup = BuildHeartPopup( store );
            return popup;
        }

        private static Popup BuildHeartPopup( Popup store )
        {
            var popup = NewPopup<PurchaseHeartPopup>( "PurchaseHeartPopup" );
            var purchase = Button( popup.transform, "Buy", "Buy", popup, "Purchase" );
            var ok = Button( popup.transform, "OK", "OK", popup, "Close" );
            Fields( popup, "StorePopup", store, "MessageLabel", Text( popup.transform, "Message" ), "PriceLabel", Text( purchase.transform, "Price" ),
                "PurchaseButton", purchase.gameObject, "OkButton", ok.gameObject );
            CloseButton( popup );
            return popup;
        }

        private static Popup BuildStorePopup()
        {
            var popup = NewPopup<Popup>( "StorePopup" );
            var t = popup.transform;
            var walletObject = Obj( "Wallet", t );
            Fields( Add<WalletView>( walletObject ), "Label", Label( walletObject ) );

            foreach( var id in new[] { "Coin Pack 1", "Coin Pack 2", "Coin Pack 3" } )
            {
                var item = Obj( id, t );
                Add<CoinPackStoreProduct>( item ).ID = id;
                // The object, its product ID and its button share one name, so "press Coin Pack 2"
                // clicks that pack.
                Fields( Add<StoreItemButton>( item ), "Button", Button( item.transform, id, id ), "PriceLabel", Text( item.transform, "Price" ),
                    "DiscountLabel", Text( item.transform, "Discount" ), "AmountLabel", Text( item.transform, "Amount" ) );
            }

            var removeAds = Obj( "Remove Ads", t );
            Add<RemoveAdsStoreProduct>( removeAds ).ID = "Remove Ads";
            Fields( Add<RemoveAdsButton>( removeAds ), "Button", Button( removeAds.transform, "Remove Ads", "Remove Ads" ),
                "PriceLabel", Text( removeAds.transform, "Price" ), "MainIcon", Obj( "NoAdsIcon", removeAds.transform ),
                "AlternateIcon", Obj( "LinkIcon", removeAds.transform ), "URL", "https://example.com/thanks" );

            var video = Obj( "VideoAd", t );
            // The video button is given the wallet's transform and an amount of 10.
            Fields( Add<StoreVideoAdButton>( video ), "Amount", 10, "Button", Button( video.transform, "Watch video", "Watch video" ),
                "WalletView", walletObject.transform );
            CloseButton( popup );
            return popup;
        }

        private static Popup BuildThemePopup()
        {
            var popup = NewPopup<Popup>( "ThemePopup" );
            var panelObject = Obj( "Themes", popup.transform );
            var group = Add<ToggleGroup>( panelObject );
            var items = new ThemePurchaseButton[ 6 ];
            for( var i = 0; i < items.Length; i++ )
            {
                var itemObject = Obj( "Theme" + ( i + 1 ), panelObject.transform );
                var item = Add<ThemePurchaseButton>( itemObject );
                var colors = new Image[ 4 ];
                for( var j = 0; j < colors.Length; j++ )
                    colors[ j ] = Image( itemObject.transform, "Color" + j );
                // The names are numbered but the labels repeat. Driver returns the first match in
                // child order, so "press Buy" hits the first active, interactable Buy button,
                // while "press Buy3" picks the third theme.
                item.PurchaseButton = Button( itemObject.transform, "Buy" + ( i + 1 ), "Buy" );
                item.SelectButton   = Button( itemObject.transform, "Select" + ( i + 1 ), "Select" );
                item.Toggle         = Add<Toggle>( Obj( "Selected", itemObject.transform ) );
                Fields( item, "ColorImages", colors, "PriceLabel", Text( item.PurchaseButton.transform, "Price" ) );
                items[ i ] = item;
            }
            var panel = Fields( Add<ThemePanel>( panelObject ), "ToggleGroup", group );
            panel.Items = items;
            Button( popup.transform, "Previous", "<", panel, "PreviousPage" );
            Button( popup.transform, "Next", ">", panel, "NextPage" );
            // Closing the theme popup calls SendEvent on an analytics component added to the
            // popup.
            popup.OnClose.AddPersistentListener( Add<ThemeMarketAnalytics>( popup.gameObject ), "SendEvent" );
            CloseButton( popup );
            return popup;
        }

        private static Popup BuildPresentationPopup()
        {
            var popup = NewPopup<LevelPresentationPopup>( "LevelPresentationPopup", false );
            // The presentation popup has a timeout of 1.5 s, three of Driver's 0.5 s steps.
            popup.Timeout = 1.5f;
            Fields( Add<LevelIDView>( popup.gameObject ), "Label", Text( popup.transform, "Level" ) );
            Fields( Add<MovesLeftView>( popup.gameObject ), "ValueLabel", Text( popup.transform, "MovesValue" ), "TitleLabel", Text( popup.transform, "MovesTitle" ) );
            return popup;
        }

        private static Popup BuildPausePopup()
        {
            var popup = NewPopup<PausePopup>( "PausePopup" );
            // The lives row is built without stars, so its icons get no sound and no animator
            // controller.
            popup.LivesView = Icons<LivesView>( popup.transform, "Lives", false );
            Button( popup.transform, "Resume", "Resume", popup, "Close" );
            Button( popup.transform, "Exit", "Exit", popup, "Exit" );
            return popup;
        }

        private static Popup BuildVictoryPopup( Level level )
        {
            var popup = NewPopup<Popup>( "VictoryPopup", false );
            var t = popup.transform;
            Icons<StarPanel>( t, "Stars", true );
            Fields( Add<LevelIDView>( popup.gameObject ), "Label", Text( t, "Level" ) );
            var wallet = Obj( "Wallet", t );
            Add<Animator>( wallet );
            Fields( Add<VictoryWalletView>( wallet ), "Label", Label( wallet ), "AutoChangeValueDelay", 0.5f );
            var next = Obj( "NextButton", t );
            var nextButton = Button( next.transform, "Next", "Next", level, "NextDifficulty" );
            // The Next button's listeners are added in order, NextDifficulty then TriggerState
            // "play", and the flow goes from victory to the interstitial.
            nextButton.onClick.AddPersistentListener( _trigger, "TriggerState", "play" );
            Add<VictoryNextButton>( next ).Button = nextButton;
            Button( t, "Exit", "Exit", _trigger, "TriggerState", "exit" );
            return popup;
        }

        private static Popup BuildLosePopup( Popup store )
        {
            var popup = NewPopup<LosePopup>( "LosePopup", false );
            var t = popup.transform;
            // The lose popup gets its own heart popup and an opener for it on the popup's own
            // object.
            Fields( popup, "Lives", Icons<AnimatedIconsPanel>( t, "Lives", false ), "PopupOpener", Opener( popup.gameObject, BuildHeartPopup( store ) ) );
            Button( t, "Retry", "Retry", popup, "Retry" );
            Button( t, "Exit", "Exit", _trigger, "TriggerState", "exit" );
            return popup;
        }

        private static Popup BuildGameOverPopup()
        {
            var popup = NewPopup<GameOverPopup>( "GameOverPopup", false );
            var t = popup.transform;
            var coins = Obj( "CoinsWon", t );
            Add<Animator>( coins );
            popup.CoinWonAmount = Label( coins );
            popup.WonValueLabel = coins.transform;
            var video = Button( t, "Double coins", "Double coins", popup, "ShowAd" );
            popup.VideoAdButton = video.gameObject;
            var high = Obj( "HighScore", t );
            Fields( Add<HighscoreView>( high ), "ValueLabel", Text( high.transform, "Value" ) );
            var badge = Obj( "NewRecord", t );
            Text( badge.transform, "Label", "New record!" );
            // The record badge fades in through its own CanvasGroup after a 1 s delay.
            Fields( Add<NewRecordBadge>( badge ), "CanvasGroup", Add<CanvasGroup>( badge ), "Delay", 1f );
            Button( t, "Exit", "Exit", _trigger, "TriggerState", "exit" );
            return popup;
        }

        private static AdvertisingRewardPopup BuildRewardPopup()
        {
            var popup = NewPopup<AdvertisingRewardPopup>( "AdvertisingRewardPopup", false );
            popup.FadeDelay = 0.5f;
            popup.FadeDuration = 0.5f;
            popup.InsertDelay = 0.3f;
            popup.InsertDuration = 0.7f;
            Fields( popup, "Background", Image( popup.transform, "Shade" ), "Label", Text( popup.transform, "Reward" ) );
            return popup;
        }

        private static Popup BuildTurnBackPopup( Popup store )
        {
            var popup = NewPopup<TurnBackConfirmationPopup>( "TurnBackConfirmationPopup" );
            var t = popup.transform;
            var coins = Button( t, "Use coins", "Use coins", popup, "UseCoins" );
            var video = Button( t, "Watch video", "Watch video", popup, "ShowAd" );
            // The coin button's ButtonSound is created and set inline and then handed over as the
            // popup's ValueButtonSound.
            Fields( popup, "ValueLabel", Text( t, "Price" ), "ValueButtonSound", Fields( Add<ButtonSound>( coins.gameObject ), "SoundID", "button" ),
                "CoinSpendSound", "coins", "VideoAdButton", video, "StorePopup", store );
            CloseButton( popup );
            return popup;
        }

        #endregion

        #region Building blocks

        private static GameObject Obj( string name, Transform parent )
        {
            var go = new GameObject( name );
            // Passing false keeps the child's local position, scale and rotation rather than its
            // world ones.
            go.transform.SetParent( parent, false );
            return go;
        }

        private static T Add<T>( GameObject go ) where T : Component
        {
            return go.AddComponent<T>();
        }

        private static GameObject Size( GameObject go, float size )
        {
            ( (RectTransform)go.transform ).sizeDelta = new Vector2( size, size );
            return go;
        }

        /// <summary>
        /// Sets fields by name, public or not, as the scene file would: name, value, name, value...
        /// </summary>
        public static T Fields<T>( T target, params object[] pairs )
        {
            // The pairs are read two at a time as name, value. An odd count makes pairs[i + 1] go
            // out of range, and a name that isn't a string fails the cast.
            for( var i = 0; i < pairs.Length; i += 2 )
            {
                var name = (string)pairs[ i ];
                FieldInfo field = null;
                // DeclaredOnly with a walk up BaseType finds private fields declared on base
                // classes, which GetField on the derived type alone does not return; the nearest
                // declaring type wins.
                for( var type = target.GetType(); field == null && type != null; type = type.BaseType )
                    field = type.GetField( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
                if( field == null ) throw new MissingFieldException( target.GetType().Name, name );
                // SetValue throws when the value's type does not fit the field.
                field.SetValue( target, pairs[ i + 1 ] );
            }
            return target;
        }

        private static Text Text( Transform parent, string name, string text = "" )
        {
            var label = Add<Text>( Obj( name, parent ) );
            label.text = text;
            return label;
        }

        private static Image Image( Transform parent, string name )
        {
            return Add<Image>( Obj( name, parent ) );
        }

        private static ValueLabel Label( GameObject go )
        {
            // With the "#,##0" format, 1200 is shown as "1,200" in a culture that groups with
            // commas.
            return Fields( Add<ValueLabel>( go ), "Label", Text( go.transform, "Value" ), "NumberFormat", "#,##0" );
        }

        /// <summary>
        /// A button with a text label whose click calls the method on the target.
        /// </summary>
        private static Button Button( Transform parent, string name, string label, UnityEngine.Object target = null, string method = null, object argument = null )
        {
            var go = Obj( name, parent );
            // The "Button" tag is the theme tag Driver matches for button images; the label is a
            // child Text named "Label".
            Add<Image>( go ).tag = "Button";
            var button = Add<Button>( go );
            Text( go.transform, "Label", label );
            // A listener is added only when a target is given. Driver's Label leaves out a label
            // equal to the name, so "Undo"/"Undo" prints as "[Undo]".
            if( target != null ) button.onClick.AddPersistentListener( target, method, argument );
            return button;
        }

        private static PopupOpener Opener( GameObject go, Popup popup )
        {
            return Fields( Add<PopupOpener>( go ), "Popup", popup );
        }

        private static Store.Product Product( string id, int amount, decimal price )
        {
            return new Store.Product { ID = id, Amount = amount, Price = price };
        }

        /// <summary>
        /// An icon row; star icons play their sound when they fill.
        /// </summary>
        private static T Icons<T>( Transform parent, string name, bool stars ) where T : AnimatedIconsPanel
        {
            // The icon template sits under _prefabs, and the panel receives its Animator as
            // IconPrefab.
            var icon = Obj( name + "Icon", _prefabs );
            Add<Image>( icon );
            var animator = Add<Animator>( icon );
            if( stars )
            {
                Add<SoundPlayer>( icon );
                // Star icons go from "empty" to "fill" when the "filled" bool is true, the bool
                // Driver reads to print * or o. The 0.3 s fill fires Play at 0.1 s, then ends in
                // "full".
                var c = new RuntimeAnimatorController();
                var empty = c.AddState( "empty", 0f );
                var fill  = c.AddState( "fill", 0.3f );
                fill.AddEvent( 0.1f, "Play" );
                c.AddTransition( empty, fill, boolParam: "filled", boolValue: true );
                c.AddTransition( fill, c.AddState( "full", 0f ), atEnd: true );
                animator.runtimeAnimatorController = c;
            }
            // Star icons fill one after another, 0.3 s apart; other rows fill with no delay.
            return Fields( Add<T>( Obj( name, parent ) ), "IconPrefab", animator, "IconConsecutiveDelay", stars ? 0.3f : 0f );
        }

        #endregion
    }
}
