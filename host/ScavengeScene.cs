using System.Collections.Generic;
using Assets.Scripts.Gameplay.Scavenge;
using Assets.Scripts.GUI.Scavenge;
using RG_GameCamera.Config;
using RG_GameCamera.Input;
using RG_GameCamera.Input.Mobile;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;
using static SceneKit;
using SlotItem = Assets.Scripts.GUI.Scavenge.InventoryItem;

public static partial class Scenes
{
    /// <summary>Where the player starts: in the hall, 2 units in front of the shelter door (at 0, 0, 0).</summary>
    public static readonly Vector3 ScavengeStart = new Vector3(0f, 0f, 2f);

    /// <summary>
    /// The house's items along the hall in front of the shelter door, 3 units apart: object name, name
    /// in the shelter, weight. The family members are items too.
    /// </summary>
    public static readonly (string Name, string SurvivalName, int Weight)[] HouseItems =
    {
        ("Soup", "food", 1), ("Water", "water", 1), ("Son", "son", 2), ("Radio", "radio", 1),
        ("Mom", "mom", 3), ("Suitcase", "suitcase", 1), ("Gasmask", "gasmask", 1), ("Daughter", "daughter", 2),
        ("Medkit", "firstaid", 1), ("Soup2", "food", 1), ("Water2", "water", 1), ("Flashlight", "flashlight", 1),
    };

    /// <summary>
    /// A scavenge level: the player (movement, inventory, interaction) with the camera rig, the
    /// shelter door, the items of the house, the watch and the level's GUI (inventory slots, alerts,
    /// tutorial hands, the restart button). Labels stand for the watch face and the slot icons.
    /// </summary>
    private static void ScavengeHouse()
    {
        Gui();
        EventSystem eventSystem = Object.FindObjectOfType<EventSystem>();

        GameObject rig = Obj("GameCamera");
        rig.tag = "MainCamera";
        Add<Camera>(rig);
        var camInput = Add<InputManager>(rig);
        var tppInput = Add<ThirdPersonInput>(rig);
        var tppConfig = Add<ThirdPersonConfig>(rig);

        GameObject shelter = Obj("Shelter");
        Add<ShelterInventory>(shelter);

        for (int i = 0; i < HouseItems.Length; i++)
        {
            GameObject go = Obj(HouseItems[i].Name);
            go.transform.position = new Vector3(0f, 0f, 5f + 3f * i);
            Add<Item>(go, "_survivalName", HouseItems[i].SurvivalName, "_name", HouseItems[i].Name,
                "_iconName", "icon_" + HouseItems[i].SurvivalName, "_weight", HouseItems[i].Weight);
        }

        // A crate stands in the hall halfway from the player to the first item: walked into, it is pushed, and breaks after enough hits.
        GameObject crate = Obj("Crate");
        crate.transform.position = new Vector3(0f, 0.5f, 3.5f);
        Add<BoxCollider>(crate);
        Add<Rigidbody>(crate);
        Add<DestructionEffector>(crate);

        GameObject player = Obj("Player");
        player.transform.position = ScavengeStart;
        var animator = Add<Animator>(player);
        var inventory = Add<PlayerInventory>(player, "_maxWeight", 4, "_freeSlotIcon", "slot_free", "_blockedSlotIcon", string.Empty);
        var movement = Add<PlayerMovement>(player, "_gameCameraController", rig,
            "_currentRunTrail1", Add<ParticleSystem>(Obj("RunTrail1", player)), "_currentRunTrail2", Add<ParticleSystem>(Obj("RunTrail2", player)),
            "_collisionEffect", Add<ParticleSystem>(Obj("CollisionEffect", player, false)), "_pushEnabled", true,
            "_camInputManager", camInput, "_camTPPInput", tppInput, "_camTPPConfig", tppConfig,
            "animator", animator, "characterController", Add<CharacterController>(player));
        var interaction = Add<PlayerInteraction>(player, "_inventory", inventory, "_animator", animator, "_shelterDoor", shelter.transform);
        var scavengePlayer = Add<ScavengePlayer>(player, "playerInteraction", interaction, "playerInventory", inventory,
            "playerMovement", movement, "mobileControls", Add<MobileControls>(Obj("MobileControls")));

        // The bag's alerts show while their tweens play.
        Add<Main>(Obj("Main"), "_fullLabelTween", Alert("FullLabel", "Bag full"), "_noRoomTween", Alert("NoRoomAlert", "No room"));

        // The four slots; each label shows the icon name that its slot is bound to.
        GameObject slots = Obj("Inventory");
        var items = new List<SlotItem>();
        for (int i = 1; i <= 4; i++)
        {
            GameObject slot = Obj("Item" + i, slots);
            var proxy = Add<dfDataObjectProxy>(slot);
            var item = Add<SlotItem>(slot, "_image", Add<Image>(slot), "_spriteAtlas", new SpriteAtlas(), "_dataObjectProxy", proxy,
                "_swapEventsBinding", Add<dfTweenEventBinding>(Obj("Swap", slot), "Tween", Add<dfTweenFloat>(Obj("SwapTween", slot))));
            Bind(slot, proxy, "_item" + i, item, "ImageName");
            Bind(slot, proxy, "_item" + i + "Opacity", item, "Opacity");
            Bind(slot, proxy, "_item" + i, Add<dfLabel>(Obj("Slot" + i, slot)), "Text");
            items.Add(item);
        }
        var slotsGui = Add<Inventory>(slots, "_show", Add<dfTweenFloat>(Obj("Show", slots)), "_hide", Add<dfTweenFloat>(Obj("Hide", slots)), "_items", items);

        // The watch: a needle, the red face, its tweens; the label shows the seconds left.
        GameObject watchGo = Obj("Watch");
        var show = Add<dfTweenVector2>(watchGo);
        var watch = Add<Watch>(watchGo, "needle", Obj("Needle", watchGo).transform, "_watchRedFaceTickAnim", Add<Image>(Obj("RedFace", watchGo)),
            "_watchTickAnim", Add<dfTweenFloat>(Obj("Tick", watchGo)), "_watchPulseAnim", Add<dfTweenFloat>(Obj("Pulse", watchGo)),
            "_watchFlareAnim", Add<dfTweenFloat>(Obj("Flare", watchGo, false)), "_watchTimeoutAnim", Add<dfTweenFloat>(Obj("Timeout", watchGo)),
            "_watchShowAnim", show, "_watchShowBinding", Add<dfTweenEventBinding>(watchGo, "Tween", show), "rectTransform", watchGo.transform);
        Bind(watchGo, watch, "TimeLeft", Add<dfLabel>(Obj("TimeLeft", watchGo)), "Text");
        Add(Obj("DeviceChange"), "Assets.Scripts.Utils.DeviceChange");

        GameObject hands = Obj("TutorialHands");
        Add<TutorialHands>(hands, "_swipe", Alternator("Swipe", hands), "_tap", Alternator("Tap", hands));

        var gameFlow = Add<GameFlow>(Obj("GameFlow"), "_player", scavengePlayer, "_watch", watch, "_inventory", slotsGui, "_hands", hands.GetComponent<TutorialHands>());
        Set(watch, "_gameFlow", gameFlow);
        PauseMenu(false);

        // Held down for 2 seconds, the restart button restarts the level.
        GameObject restart = Obj("RestartButton");
        var radial = Add<RadialButton>(restart, "_gameFlow", gameFlow, "_time", 2f, "_radialImage", Add<Image>(restart), "_eventSystem", eventSystem);
        GameObject indicator = Obj("ProcessIndicator");
        Add<ProcessIndicator>(indicator, "radialButton", radial, "image", Add<Image>(indicator),
            "fadeIn", Add<dfTweenFloat>(Obj("FadeIn", indicator)), "fadeOut", Add<dfTweenFloat>(Obj("FadeOut", indicator)));
    }

    /// <summary>A hidden label that shows while the binding's tween plays.</summary>
    private static dfTweenEventBinding Alert(string name, string text)
    {
        GameObject go = Obj(name);
        var label = Add<dfLabel>(go, "isVisible", false);
        label.Text = text;
        var tween = Add<dfTweenFloat>(go, "duration", 1.5f, "startValue", 1f);
        tween.Target = new dfComponentMemberInfo { Component = label, MemberName = "Opacity" };
        tween.TweenStarted += t => label.Show();
        tween.TweenCompleted += t => label.Hide();
        return Add<dfTweenEventBinding>(go, "Tween", tween);
    }

    private static void Bind(GameObject go, Component source, string sourceMember, Component target, string targetMember)
    {
        var binding = go.AddComponent<dfProxyPropertyBinding>();
        binding.DataSource = new dfComponentMemberInfo { Component = source, MemberName = sourceMember };
        binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = targetMember };
    }

    private static VisibilityAlternator Alternator(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        return Add<VisibilityAlternator>(go, "_controls", new[] { Add<Image>(Obj(name + "1", go)), Add<Image>(Obj(name + "2", go)) });
    }
}
