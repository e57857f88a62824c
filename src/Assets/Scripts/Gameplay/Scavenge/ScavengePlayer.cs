/*
 * Collects the scavenge player's interaction, inventory, movement and mobile-control components,
 * which are assigned in the Inspector. Each one is exposed through a read-only property, so other
 * code can reach them all through this single object.
 */
using RG_GameCamera.Input.Mobile;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Scavenge
{
    public class ScavengePlayer : MonoBehaviour
    {
        [SerializeField] private PlayerInteraction playerInteraction;
        [SerializeField] private PlayerInventory playerInventory;
        [SerializeField] private PlayerMovement playerMovement;
        [SerializeField] private MobileControls mobileControls;

        public PlayerMovement PlayerMovement
        {
            get { return playerMovement; }
        }

        public PlayerInventory PlayerInventory
        {
            get { return playerInventory; }
        }

        public PlayerInteraction PlayerInteraction
        {
            get { return playerInteraction; }
        }

        public MobileControls MobileControls
        {
            get { return mobileControls; }
        }
    }
}
