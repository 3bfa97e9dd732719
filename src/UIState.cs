/*
 * Holds shared UI state as reactive properties and subjects that other classes read and push into.
 * These cover the open menu and parent menu, notifications, flying-resource effects, failed ads,
 * building replacement, sequence display, rewards and character details. MenuExt classifies which
 * menus count as parent menus. MenuClosed packs a menu name and close reason into a string
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;

public class UIState {
	public ReactiveProperty<Menu> MenuOpen = new ReactiveProperty<Menu>(Menu.None);
	public Subject<string> Notifications = new Subject<string>();

	public Subject<FlyingResource> FlyingCoins = new Subject<FlyingResource>();
	public Subject<FlyingResource> FlyingHearts = new Subject<FlyingResource>();
	public Subject<FlyingResource> FlyingXp = new Subject<FlyingResource> ();

	public Subject<AdService.V2PShowResult> FailedAds = new Subject<AdService.V2PShowResult>();

	/// <summary>
	/// Starts without a value, so subscribers receive nothing until it is first assigned.
	/// </summary>
	public ReactiveProperty<LotState> BuildingToBeReplaced = Observable.Never<LotState>().ToReactiveProperty();
	public Subject<LotState> BuildingReplaced = new Subject<LotState>();

	/// <summary>
	/// TutorialRunner holds tutorial advancement while this is true.
	/// </summary>
	public ReactiveProperty<bool> ShowingSequence = new ReactiveProperty<bool>(false);

	public Subject<RewardGiven> RewardGiven = new Subject<RewardGiven>();
	public ReactiveProperty<Menu> ParentMenuOpen = new ReactiveProperty<Menu>(Menu.None);
	
  public Subject<Big.BigDouble> SuitcaseOpeningLove = new Subject<Big.BigDouble>();

	public Subject<CharacterState> CharacterDetails = new Subject<CharacterState>();

	/// <summary>
	/// Logs the reason and resets only MenuOpen; ParentMenuOpen has its own close method.
	/// </summary>
	public void CloseMenus(string ReasonForClosingMenu) {
		Debug.Log ("CloseMenus::" + ReasonForClosingMenu);
		MenuOpen.Value = Menu.None;
	}

	public void CloseParentMenu(string ReasonForClosingMenu) {
		Debug.Log ("CloseParentMenu::" + ReasonForClosingMenu);
		ParentMenuOpen.Value = Menu.None;
	}
}

public static class MenuExt{
	/// <summary>
	/// True for None, TownUpgrades and BriefcasePopup, false for every other menu.
	/// </summary>
	public static bool isParentMenu(this Menu menu){
		switch (menu) {
		case Menu.None:
		case Menu.TownUpgrades:
		case Menu.BriefcasePopup:
			return true;
		default:
			return false;
		}
	}
}

public class MenuClosed{
	public string Menu;
	public string Reason;

	public MenuClosed(string Menu, string Reason){
		this.Menu = Menu;
		this.Reason = Reason;
	}

	/// <summary>
	/// Returns keys "Menu" and "ReasonClosed"; values may be null if the constructor was given
	/// null.
	/// </summary>
	public Dictionary<string, string> asDictionary(){
		Dictionary<string, string> attribs = new Dictionary<string, string> ();
		try{
			attribs.Add("Menu", Menu);
			attribs.Add("ReasonClosed", Reason);
		}catch(Exception ex){
			attribs.Add("Error", ex.Message);
		}
		return attribs;
	}
}
