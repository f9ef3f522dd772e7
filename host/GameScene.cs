using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>The Game scene: the board, its camera and effects, the in-game panels, and the prefabs it spawns.</summary>
public static partial class Scenes
{
    static void Game()
    {
        Set(Add<GameplayDebug>("GameplayDebug"), "debugCrozzleBoardJson",
            Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(Path.Combine(DataDir, "Valvirex", "en_GB", "Offline.json")))[0].ToString());
        var cam = MainCamera();
        cam.orthographicSize = 8;
        cam.gameObject.AddComponent<CameraBoardFitter>();
        cam.gameObject.AddComponent<CameraEdgeScroller>();
        cam.gameObject.AddComponent<CameraShake>();
        Add<EventManager>("EventManager");
        Add<BoardController>("BoardController");
        var gameplay = Add<GameplayController>("GameplayController");
        (gameplay.hardTheme, gameplay.TileSprite, gameplay.TileColor) = (Clip("HardTheme"), Sprite("Tile"), Color.white);
        var spawner = Add<BoardSpawner>("Board");
        Set(spawner, "tileGroupPrefab", Runtime.Prefab("TileGroup").AddComponent<TileGroup>());
        Set(spawner, "tilePrefab", TilePrefab());
        Set(Add<CollisionResolver>("CollisionResolver"), "margin", 1.1f);
        Set(Add<MergeResolver>("MergeResolver"), "mergeClips", new[] { Clip("Merge") }.ToList());
        var effects = Add<WinEffects>("WinEffects");
        Set(effects, "audioAfterFinalMerge", Clip("FinalMerge"));
        var effectsCamera = Add<Camera>("EffectsCamera", effects.transform);
        effectsCamera.enabled = false;
        Set(effects, "effectsCamera", effectsCamera);
        Add<ParticleSystem>("WinParticles", effects.transform);
        Set(Set(Add<FireworksEffects>("Fireworks"), "rotationSpeed", 90f), "movementSpeed", 2f);
        var drag = Add<DragEffects>("DragEffects");
        Set(drag, "dragParticles", Add<ParticleSystem>("DragParticles", drag.transform));
        var topic = Text("Topic", null);
        Set(topic.gameObject.AddComponent<CrozzleTopicPanel>(), "text", topic);
        MovesLeft();
        Text("Magnet", null, "Magnet").gameObject.AddComponent<MagnetButton>();
        var gems = Add<IngameGemsController>("IngameGems");
        gems.Gems = Text("Gems", gems.transform);
        GemButton(gems.transform);
        gems.Diamonds = Add<Image>("Diamonds", gems.transform).gameObject;
        gems.Diamonds.GetComponent<Image>().sprite = Sprite("Diamonds");
        Add<ProgressController>("Progress");
        var bubble = Obj("Crozzy", null, typeof(Animator)).AddComponent<CrozzyTextBubble>();
        Set(bubble, "crozzyBubbleText", Text("CrozzyText", bubble.transform).gameObject.AddComponent<I2.Loc.Localize>());
        var dragPrevent = Add<Image>("DragPrevent");
        dragPrevent.raycastTarget = false;
        dragPrevent.gameObject.AddComponent<DragPreventController>();
        Add<PanelVisibilityController>("Panels").gameObject.AddComponent<Animator>();
        BuyMoves();
        WinPanels();
        LossPanel();
        for (int id = 0; id < 2; id++)
        {
            var tutorial = Panel<TutorialPanel>("Tutorial" + id);
            Set(tutorial, "id", id);
            Text("TutorialText" + id, tutorial.transform).gameObject.AddComponent<I2.Loc.Localize>().Term = "TUTORIAL_" + id;
            Set(tutorial, "okButton", Button("TutorialOk" + id, tutorial.transform, "OK"));
        }
        var review = Panel<ReviewController>("ReviewPanel");
        Set(review, "reviewButton", Button("Review", review.transform, "Review"));
        Set(review, "closeButton", Button("ReviewClose", review.transform, "Close"));
        Ask(cam);
        LivesPanels();
        MenuBar();
        ConnectionPanel();
    }

    static Tile TilePrefab()
    {
        var tile = Runtime.Prefab("Tile");
        Obj("TileBack", tile.transform, typeof(Image));
        var letter = Text("Letter", tile.transform);
        letter.gameObject.AddComponent<Animator>();
        letter.gameObject.AddComponent<TileMergeHighlight>();
        letter.gameObject.AddComponent<TileMergeRamp>();
        tile.AddComponent<Animator>();
        var t = tile.AddComponent<Tile>();
        Set(tile.AddComponent<TileDrag>(), "pickedUp", Clip("PickedUp"));
        tile.AddComponent<TileDragHighlight>();
        tile.AddComponent<TileInvalidMoveHighlight>();
        return t;
    }

    static void MovesLeft()
    {
        var moves = Obj("MovesLeft", null, typeof(RectTransform), typeof(Animator));
        Set(moves.AddComponent<MovesLeftCounter>(), "invalidMoveClip", Clip("InvalidMove"));
        var counter = moves.GetComponent<MovesLeftCounter>();
        Set(counter, "bar", Obj("MovesBar", moves.transform, typeof(RectTransform)).GetComponent<RectTransform>());
        Obj("MovesIcon", moves.transform, typeof(Image)).GetComponent<Image>().sprite = Sprite("Moves");
        Set(counter, "text", Text("MovesLeftText", Obj("MovesText", moves.transform, typeof(RectTransform)).transform));
        Set(counter, "animator", moves.GetComponent<Animator>());
    }

    static void BuyMoves()
    {
        var panel = Panel<BuyMovesPanel>("BuyMovesPanel");
        Text("OutOfMoves", panel.transform, "Out of moves");
        Set(panel, "buyMovesButtonContainer", Button("BuyMovesContainer", panel.transform));
        Set(panel, "buyMovesButton", Button("BuyMoves", panel.transform, "2 moves: 2 gems"));
        Set(panel, "noThanksButton", Button("NoThanks", panel.transform, "No thanks"));
        Set(panel, "rewardVideoButton", Button("WatchVideo", panel.transform, "Watch a video"));
    }

    static void WinPanels()
    {
        var shardBar = Panel<ShardsController>("ShardBar");
        var slider = shardBar.gameObject.AddComponent<Slider>();
        slider.maxValue = 10;
        slider.fillRect = Obj("ShardFill", shardBar.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        slider.handleRect = Obj("ShardHandle", shardBar.transform, typeof(RectTransform)).GetComponent<RectTransform>();
        Add<ParticleSystem>("ShardParticles", slider.handleRect);
        Set(shardBar, "shards", Enumerable.Range(1, 5).Select(i =>
        {
            var shard = Obj("Shard" + i, shardBar.transform, typeof(Animator), typeof(Image));
            shard.GetComponent<Image>().sprite = Sprite("Shard");
            return shard;
        }).ToList());
        Set(shardBar, "shardGlow", Obj("ShardGlow", shardBar.transform, typeof(Animator)));
        Set(shardBar, "gem", Obj("Gem", shardBar.transform, typeof(Image)));
        Set(shardBar, "gemReward", Obj("GemReward", shardBar.transform, typeof(Animator)));
        Set(shardBar, "rewardRays", Obj("RewardRays", shardBar.transform, typeof(Animator)));
        (shardBar.NormalBg, shardBar.FullBarBg) = (Sprite("ShardBar"), Sprite("ShardBarFull"));
        Text("GemCount", shardBar.transform);
        Set(shardBar, "shardCountText", Text("ShardCountText", shardBar.transform));
        Set(shardBar, "continueButton", Button("Continue", shardBar.transform, "Continue"));

        var win = Panel<WinPanel>("WinPanel");
        Text("WinText", win.transform, "Well done!");
        Set(win, "audioOnWinPanel", Clip("Win"));
        var chat = Obj("InviteBubble", win.transform);
        Set(win, "crozzyChat", chat);
        Set(win, "inviteFriendButton", Button("InviteFriend", chat.transform, "Invite friends"));
        Set(win, "closeInviteBubbleButton", Button("CloseInviteBubble", chat.transform, "Close"));
        chat.SetActive(false);
        Set(win, "shardsAnimator", shardBar.GetComponent<Animator>());
        var vote = Obj("VoteBubble", win.transform, typeof(Animator));
        Set(win, "votingPopup", vote);
        Set(win, "upButton", Button("VoteUp", vote.transform, "Up"));
        Set(win, "downButton", Button("VoteDown", vote.transform, "Down"));
        Set(win, "closeVoteBubbleButton", Button("CloseVoteBubble", vote.transform, "Close"));
        Set(win, "nativeShare", win.gameObject.AddComponent<NativeShare>());
        win.gameObject.AddComponent<AudioPlayer>();
    }

    static void LossPanel()
    {
        var loss = Panel<LossPanel>("LossPanel");
        Text("LossText", loss.transform, "Out of moves");
        Set(loss, "gameLostClip", Clip("GameLost"));
        Set(loss, "retryButton", Button("Retry", loss.transform, "Retry"));
        Set(loss, "backButton", Button("LossBack", loss.transform, "Back"));
        var vote = Obj("LossVoteBubble", loss.transform, typeof(Animator));
        Set(loss, "votingPopup", vote);
        Set(loss, "upButton", Button("LossVoteUp", vote.transform, "Up"));
        Set(loss, "downButton", Button("LossVoteDown", vote.transform, "Down"));
        Set(loss, "closeVoteBubbleButton", Button("LossCloseVote", vote.transform, "Close"));
    }

    /// <summary>The Ask button, its share panel and the camera that captures the board.</summary>
    static void Ask(Camera boardCamera)
    {
        var shotCamera = Add<Camera>("ScreenshotCamera");
        shotCamera.enabled = false;
        var frame = Obj("ScreenshotFrame", shotCamera.transform);
        frame.SetActive(false);
        var shot = shotCamera.gameObject.AddComponent<ScreenshotManager>();
        Set(shot, "MainCam", boardCamera);
        var share = Panel<ShareController>("SharePanel");
        Set(shot, "shareImage", Add<RawImage>("ShareImage", share.transform));
        Set(share, "screenshotManager", shot);
        Set(share, "boardCamera", boardCamera);
        Set(share, "nativeShare", share.gameObject.AddComponent<NativeShare>());
        var ask = Button("Ask", null, "Ask a friend").gameObject.AddComponent<AskButton>();
        ask.buttonAnimator = ask.gameObject.AddComponent<Animator>();
        ask.ask = ask.GetComponent<Button>();
        ask.sharePanel = share;
    }
}
