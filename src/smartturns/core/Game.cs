/*
 * Scene-wide singleton that owns the config, wallet, markets, music, level and ad objects and runs
 * startup. Awake loads the config and applies the saved mute flags. InitServices then loads the
 * wallet and theme market and wires the wallet into both markets. It also starts a coroutine that
 * signs in to Google Play Games, enables ads and creates the banner before calling onComplete.
 * Game modes are created on first request and cached, and SelectMode makes one current and informs
 * the level and the animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.evnetec.infra.audio;
using com.evnetec.infra.core;
using com.evnetec.infra.localization;
using com.evnetec.infra.store;
using com.evnetec.smartturns.ads;
using com.evnetec.smartturns.core.player;
using com.evnetec.smartturns.level;
using com.evnetec.smartturns.market;
using com.evnetec.smartturns.mode;


namespace com.evnetec.smartturns.core
{
    public class Game : MonoBehaviour
    {
        public Animator           StateMachine;
        public BackgroundMusic    Music;
        public Level              Level;
        public CoinMarket         CoinMarket;
        public ThemeMarket        ThemeMarket;
        public Store              Store;
        public VideoAd            VideoAd;
        public GameObject         Background;
        
        [SerializeField] protected FlipflopSetupData SetupData;

        public readonly Config        Config = new Config();
        public readonly PlayerWallet  Wallet = new PlayerWallet();

        private readonly Dictionary<GameModes, IGameMode> _gameModes = new Dictionary<GameModes, IGameMode>();

        public static Game Instance { get; private set; }

        public bool Initialized { get; private set; }

        public BannerController Banner { get; private set; }

        public IGameMode Mode { get; private set; }

        private void Awake()
        {
            // A newer Game replaces any existing one and destroys the old object at once.
            if (Instance != null)
                DestroyImmediate(Instance.gameObject);
            
            Instance = this;
            // Flipflop must be set up before its Music and Sound are muted below.
            Flipflop.Setup(SetupData);

            Config.Load();
            
            Flipflop.Music.Muted = Config.Data.MusicMuted;
            Flipflop.Sound.Muted = Config.Data.SoundMuted;
            
            Localization.Initialize();
        }

        public void InitServices(Action onWaitingForTooLong, Action onComplete)
        {
            Wallet.Load();
            ThemeMarket.Load();
            ThemeMarket.Wallet = Wallet;
            CoinMarket.Wallet = Wallet;
            
            StartCoroutine(GoogleStuffInit(onWaitingForTooLong, onComplete));

            // This is set before the sign-in coroutine finishes, so it does not mean onComplete
            // has run.
            Initialized = true;
        }

        private IEnumerator GoogleStuffInit(Action onWaitingForTooLong, Action onComplete)
        {
            GooglePlayGames.PlayGamesPlatform.Activate();

            yield return new WaitForSeconds(0.1f);

            bool ready = false;

            if (!Config.NoSocial)
            {
                Social.localUser.Authenticate(success =>
                {
                    // A failed sign-in sets NoSocial and saves it, so later launches skip sign-in.
                    Config.NoSocial = !success;
                    ready = true;
                });

                float acc = 0f;
                bool waitingCalled = false;
                while (!ready)
                {
                    acc += Time.deltaTime;
                    // After 3 seconds without an answer, the waiting callback fires once. After 6
                    // seconds the wait is dropped and startup goes on without a result.
                    if (acc > 3f && !waitingCalled)
                    {
                        waitingCalled = true;
                        if (onWaitingForTooLong != null)
                            onWaitingForTooLong();
                    }

                    if (acc > 6f)
                        ready = true;

                    yield return null;
                }
            }


            bool adsDisabled = Config.AdsRemoved;
            // Ads stay disabled and no banner is created when the player removed them.
            Ads.Enabled = !adsDisabled;

            if (!adsDisabled)
                Banner = new BannerController();

            if (onComplete != null)
                onComplete();
        }

        public IGameMode GetMode(GameModes gameModeID)
        {
            IGameMode mode;
            if (_gameModes.TryGetValue(gameModeID, out mode))
                return mode;

            // Only Challenge and Classic have modes; any other ID logs an error, returns null and
            // is not cached.
            switch (gameModeID)
            {
                case GameModes.Challenge:
                    mode = new ChallengeMode(gameModeID);
                    break;
                case GameModes.Classic:
                    mode = new ClassicMode(gameModeID);
                    break;
            }

            if (mode == null)
            {
                Debug.LogError("There is no Mode for ID " + gameModeID);
                return null;
            }

            _gameModes[gameModeID] = mode;

            return mode;
        }

        public void SelectMode(GameModes gameModeID)
        {
            Mode = GetMode(gameModeID);
            Mode.OnSelect();
            
            Level.ModeSelected(Mode);

            StateMachine.SetInteger("game mode", (int)gameModeID);
        }

        private void OnApplicationFocus(bool focused)
        {
            // The mute states are saved only when focus is lost, not when it returns.
            if (focused)
                return;

            Config.Data.MusicMuted = Flipflop.Music.Muted;
            Config.Data.SoundMuted = Flipflop.Sound.Muted;
            Config.Save();
        }
    }
}
