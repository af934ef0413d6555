/*
 * Holds a character's weapon list and keeps the selected weapon index in the owner's Photon player
 * properties under a per-character key. The owner fires through UseWeapon, which spends ammo
 * locally and broadcasts RPCUseWeaponGenerateProjectile so every client spawns the projectile and
 * plays the fire animation; when the selected weapon runs dry it selects the last non-mech weapon
 * that still has ammo. Ammo pickups go through RPCAddAmmo on the owner, which refills the matching
 * weapon, empties the rest and selects it. Every client redraws weapon visuals when the selection
 * property changes, after the new weapon's pre-delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterInventory : Photon.PunBehaviour
{
    private Weapon currentWeapon;
    private CharacterAnimation characterAnimation;
    private CharacterState characterState;

    /// <summary>
    /// -1 means not loaded; the getter reads the local player's property once, and the change
    /// callback later overwrites it from the owner's.
    /// </summary>
    private int currentWeaponId = -1;
    public List<Weapon> weaponList = new List<Weapon>();

    public Weapon CurrentWeapon { get { return currentWeapon; } }

    public int CurrentWeaponId
    {
        get
        {
            if (currentWeaponId == -1)
            {
                currentWeaponId = PhotonNetwork.player.GetCurrentWeapon(characterState.characterID);
            }
            return currentWeaponId;
        }
    }

    public PhotonPlayer OwnerPlayer { get { return photonView.owner; } }

    void Awake()
    {
        characterAnimation = GetComponent<CharacterAnimation>();
        characterState = GetComponent<CharacterState>();
    }

    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (photonView.isMine)
        {
            // The owner starts with "Default" ammo, which also selects that weapon through
            // RPCAddAmmo.
            AddAmmo("Default");
        }

        RefreshWeaponVisualAndAnimation();
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable props = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        if (player == null || props == null)
        {
            return;
        }

        if (photonView.owner == player)
        {
            if (props.ContainsKey("inventory" + characterState.characterID.ToString()))
            {
                currentWeaponId = photonView.owner.GetCurrentWeapon(characterState.characterID);

                // The wait is the new weapon's PreDelayByPreviousWeapon, set to the previous
                // weapon's PostDelay in UseWeapon or to 0 in RPCAddAmmo.
                StartCoroutine(RefreshWeaponVisualAndAnimationAfter(weaponList[currentWeaponId].PreDelayByPreviousWeapon));
            }
        }
    }

    public void UseWeapon()
    {
        if (!photonView.isMine)
        {
            return;
        }

        int weaponId = CurrentWeaponId;
        // With a mech weapon selected, every mech weapon tries to fire, and each one that does
        // broadcasts its own index.
        if (weaponList[weaponId].isMechWeapon)
        {
            for (int i = 0; i < weaponList.Count; ++i)
            {
                if (weaponList[i].isMechWeapon)
                {
                    if (weaponList[i].TryShoot(false))
                    {
                        UseAmmo(weaponList[i]);
                        photonView.RPC("RPCUseWeaponGenerateProjectile", PhotonTargets.All, i);
                    }
                }
            }
        }
        else if (weaponList[weaponId].TryShoot(false))
        {
            UseAmmo(weaponList[weaponId]);
            photonView.RPC("RPCUseWeaponGenerateProjectile", PhotonTargets.All, weaponId);
        }

        // An Ammo of -1 counts as having ammo; the fallback is the last non-mech weapon in list
        // order that passes CheckAmmo.
        if (!CheckAmmo(weaponList[weaponId]))
        {
            int lastWeaponId = weaponId;
            List<Weapon> nonEmptyWeaponList = weaponList.Where(n => CheckAmmo(n) == true).ToList();
            weaponId = weaponList.IndexOf(nonEmptyWeaponList.Last(n => n.isMechWeapon == false));
            weaponList[weaponId].PreDelayByPreviousWeapon = weaponList[lastWeaponId].PostDelay;
            PhotonNetwork.player.SetCurrentWeapon(characterState.characterID, weaponId);
        }
    }

    public void AddAmmo(string itemToAdd)
    {
        photonView.RPC("RPCAddAmmo", photonView.owner, itemToAdd);
    }

    void UseAmmo(Weapon weaponToUse)
    {
        int ammo = weaponToUse.Ammo;
        // Zero and -1 both skip the decrement, so unlimited weapons never lose ammo.
        if (ammo <= 0)
        {
            return;
        }

        weaponToUse.UseAmmo();
    }

    bool CheckAmmo(Weapon weaponToUse)
    {
        if (weaponToUse.Ammo == -1 || weaponToUse.Ammo >= 1)
        {
            return true;
        }
        return false;
    }

    void RefreshWeaponVisualAndAnimation()
    {
        // Reads the owner's property, so remote copies show the owner's choice.
        currentWeapon = weaponList[photonView.owner.GetCurrentWeapon(characterState.characterID)];

        foreach (Weapon weapon in weaponList)
        {
            if (weapon != currentWeapon)
            {
                // A mech weapon keeps all mech weapons visible; every other non-current weapon is
                // hidden.
                if (currentWeapon.isMechWeapon && weapon.isMechWeapon)
                {
                    weapon.ShowWeaponVisual();
                }
                else
                {
                    weapon.HideWeaponVisual();
                }
            }
        }

        currentWeapon.ShowWeaponVisual();
        characterAnimation.SetHandIKTarget(currentWeapon);
        if (!currentWeapon.isMechWeapon)
        {
            characterAnimation.SetTrigger("Swap_" + currentWeapon.AnimationName);
        }
        // Clears a pending "Fire" trigger so it does not play after the swap.
        characterAnimation.ResetTrigger("Fire");
    }

    IEnumerator RefreshWeaponVisualAndAnimationAfter(float after)
    {
        if (after != 0.0f)
        {
            yield return new WaitForSeconds(after);
        }

        RefreshWeaponVisualAndAnimation();
    }

    [PunRPC]
    void RPCUseWeaponGenerateProjectile(int weaponId)
    {
        // The index comes over the network, so out-of-range values are dropped.
        if (weaponId < 0 || weaponId >= weaponList.Count)
        {
            return;
        }

        weaponList[weaponId].GenerateProjectile(photonView.isMine);
        weaponList[weaponId].ApplyRecoil();
        characterAnimation.SetTrigger("Fire");
    }

    [PunRPC]
    void RPCAddAmmo(string itemToAdd)
    {
        // Pickups are ignored while on a mech.
        if (characterState.CurrentState == CharacterStateType.ON_MECH)
        {
            return;
        }

        Weapon weaponThatAmmoAdded = null;
        foreach (Weapon weapon in weaponList)
        {
            // Only weapons whose AmmoItem matches are refilled and all others are emptied; if
            // several match, the last one is selected.
            if (weapon.AmmoItem == itemToAdd)
            {
                weapon.ResetAmmo();
                weaponThatAmmoAdded = weapon;
            }
            else
            {
                weapon.EmptyAmmo();
            }
        }

        PhotonNetwork.player.SetCurrentWeapon(characterState.characterID, weaponList.IndexOf(weaponThatAmmoAdded));
        weaponThatAmmoAdded.PreDelayByPreviousWeapon = 0.0f;

        // Picking up ammo for a mech weapon puts the character into the ON_MECH state.
        if (weaponThatAmmoAdded.isMechWeapon)
        {
            characterState.ChangeState(CharacterStateType.ON_MECH);
        }
    }
}
