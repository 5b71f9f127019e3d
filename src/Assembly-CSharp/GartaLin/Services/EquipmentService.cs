/*
 * Tracks which equipment item the player has selected and which items are unlocked, keeping both
 * in the current user profile's storage. Setup restores the selection from "equipment_idx". If
 * nothing is saved, it falls back to SPEED_UP when any item is unlocked, otherwise NONE.
 * KernelLoaded then publishes the initial ChangeEquipmentEvent, and SetEquipment saves and
 * republishes on every change. Display names and hints come from translation keys built from the
 * lowercase enum name, and sprites are looked up by the enum's integer value.
 */
using System;
using uFrame.Kernel;
using GartaLin.Components;
using UnityEngine;
using GartaLin.Classes;
using UniRx;
using GartaLin.Services;
using GartaLin.Utils;

public class ChangeEquipmentEvent
{
	public EquipmentService.eEquipmentType equipment;
}

public class SetEquipmentCmd
{
	public EquipmentService.eEquipmentType equipment;
}

public class EquipmentService : SystemServiceMonoBehavior
{
	/// <summary>
	/// The integer values are saved to storage and used as sprite indices. Reordering this enum
	/// changes what saved selections mean, and sprites needs an entry for every value, nine in all.
	/// </summary>
	public enum eEquipmentType
	{
		NONE,
		SPEED_UP,
		SPEED_CRAFT,
		SLOW_BOMBS,
		COOL_DOG,
		SECRET_1,
		SECRET_2,
		CLOCK,
		THERMOMETER
	}

	public UIEquipmentUnlockedWindow unlockedWindow;

	public Sprite[] sprites;

	public eEquipmentType current;

	public override void Setup ()
	{
		base.Setup ();

		OnEvent<SetEquipmentCmd>().Subscribe(x => {
			SetEquipment(x.equipment);
		});

		var profile = UserProfileManager.GetInstance().GetCurrentProfile();
		if(profile.storage.ContainsKey("equipment_idx"))
			current = (eEquipmentType) profile.GetStorageInt("equipment_idx");
		else {
			if(IsAnyEquipmentUnlocked())
			{
				current = eEquipmentType.SPEED_UP;
			}
			else
			{
				current = eEquipmentType.NONE;
			}
		}
	}

	public override void KernelLoaded ()
	{
		base.KernelLoaded ();

		// Publishing here rather than in Setup means services that subscribe during their own
		// setup still receive the starting selection.
		Publish(new ChangeEquipmentEvent{equipment = current});
	}

	public eEquipmentType GetCurrentEquipment()
	{
		return current;
	}

	public void SetEquipment(eEquipmentType equipmentType)
	{
		current = equipmentType;
		// The profile is saved immediately on every change.
		UserProfileManager.GetInstance().GetCurrentProfile().storage["equipment_idx"] = (int)current;
		UserProfileManager.GetInstance().Save();
		Publish(new ChangeEquipmentEvent{equipment = current});
	}

	public string GetCurrentHint()
	{
		// For example, COOL_DOG produces the key "equipment.hint.cool_dog".
		return TR._(string.Format("equipment.hint.{0}",current.ToString().ToLower()));
	}

	public string GetNameFor(eEquipmentType equipmentType)
	{
		return TR._(string.Format("equipment.name.{0}",equipmentType.ToString().ToLower()));
	}

	public string GetHintFor(eEquipmentType equipmentType)
	{
		return TR._(string.Format("equipment.hint.{0}",equipmentType.ToString().ToLower()));
	}

	public string GetCurrentName()
	{
		return TR._(string.Format("equipment.name.{0}",current.ToString().ToLower()));
	}

	public bool IsEquipmentUnlocked(eEquipmentType equipmentType)
	{
		// The flag key is the lowercase enum name plus "_unlocked", for example
		// "speed_up_unlocked".
		return UserProfileManager.GetInstance().GetCurrentProfile().GetStorageBool(equipmentType.ToString().ToLower() + "_unlocked");
	}

	public void UnlockEquipment(eEquipmentType equipmentType, bool showWindow = true)
	{
		// The first unlock equips the item automatically when nothing is selected yet. This
		// happens before the unlock flags are written.
		if(GetCurrentEquipment() == eEquipmentType.NONE)
		{
			SetEquipment(equipmentType);
		}

		UserProfileManager.GetInstance().GetCurrentProfile().storage[equipmentType.ToString().ToLower() + "_unlocked"] = true;
		// "any_unlocked" is what Setup checks to choose SPEED_UP as the default on a later load.
		UserProfileManager.GetInstance().GetCurrentProfile().storage["any_unlocked"] = true;
		UserProfileManager.GetInstance().Save();

		if(showWindow)
			unlockedWindow.ShowAdvanced(GetSpriteFor(equipmentType), GetNameFor(equipmentType), GetHintFor(equipmentType));


		// The six items checked exclude SPEED_CRAFT and SLOW_BOMBS. Once all six are set, every
		// later call publishes the achievement event again, whichever item it unlocks.
		if(IsEquipmentUnlocked(eEquipmentType.SPEED_UP) &&
		   IsEquipmentUnlocked(eEquipmentType.CLOCK) &&
		   IsEquipmentUnlocked(eEquipmentType.THERMOMETER) &&
		   IsEquipmentUnlocked(eEquipmentType.COOL_DOG) &&
		   IsEquipmentUnlocked(eEquipmentType.SECRET_1) &&
		   IsEquipmentUnlocked(eEquipmentType.SECRET_2))
		{
			Publish(new AchievementCounterEvent{count = 1, ev = "EQUIPMENT_FULL"});
		}
	}

	public bool IsAnyEquipmentUnlocked()
	{
		return UserProfileManager.GetInstance().GetCurrentProfile().GetStorageBool("any_unlocked");
	}

	public Sprite GetCurrentSprite()
	{
		// current is used directly as the array index, so NONE maps to sprites[0].
		return sprites[(int)current];
	}

	public Sprite GetSpriteFor(eEquipmentType equipmentType)
	{
		return sprites[(int)equipmentType];
	}
}
