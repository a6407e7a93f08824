/*
 * Builds and runs the in-game store: a weekly pick of up to eight locked items (whole blade
 * configurations, part variants, arenas) from the save data, shown as a four-column grid of
 * product panels. Enter subscribes to the shared StoreModel and regenerates the list when it is
 * empty, flagged sold out or a week old; otherwise it rebuilds panels from the saved list. Model
 * events drive the rest: "purchaseMade" deducts points, unlocks and saves, and "change" swaps
 * between the grid ("overview") and the confirmation overlay ("confirmation"). Exit removes both
 * listeners and kills the panels, so Enter and Exit must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoreDialog : DialogController
{
	/// <summary>
	/// 604800 seconds. Used both to expire the list and to schedule the new-stock reminder.
	/// </summary>
	public const int kStoreSaleDuration = 1 * 60 * 60 * 24 * 7; // 7 days for a week
	
	//
	// Serialized Properties
	//
	[SerializeField]
	private StoreConfirmation confirmationOverlay;
	
	[SerializeField]
	private GameObject productPanelPrefab;
	
	[SerializeField]
	private GameObject productContainer;
	
	[SerializeField]
	private StoreTimerController timer;
	
	[SerializeField]
	private CurrencyPanel currencyPanel;
	
	[SerializeField]
	private GameObject soldOutText;
	
	//
	// Private Members
	//
	private List<StoreProductController> products;
	private List<BladePart> storeParts;
	private List<BladePart> lockedBladeParts;
	/// <summary>
	/// Set only by CreateNewStoreList when too little stock remains, and read by GetStoreItems
	/// after building.
	/// </summary>
	private bool soldOut = false;
	private StoreModel model;

	public override void Enter()
	{
		base.Enter();
		
		this.model = StoreModel.Instance;
		// These listeners are removed in Exit. Without that, the shared model would keep calling
		// into a closed dialog.
		this.model.AddEventListener("purchaseMade", onPurchaseMade);
		this.model.AddEventListener("change", onModelChange);

		// Must be empty before GetStoreItems, because CreateStoreProduct places each panel from
		// the list's current Count.
		this.products = new List<StoreProductController>();
				
		GetStoreItems();

		this.currencyPanel.Init(PlayerSaveDataManager.Instance.GetNumPoints());

		// Each visit starts in overview mode with the overlay closed.
		this.model.Mode = "overview";
		this.confirmationOverlay.Close();

		this.Entered();
	}
	
	public void AddCoins()
	{
		// Refreshes the panel from the save data rather than adding locally, so it shows whatever
		// AddPoints stored.
		PlayerSaveDataManager.Instance.AddPoints();
		this.currencyPanel.Coins
			= PlayerSaveDataManager.Instance.GetNumPoints();
	}
	
	private void GetStoreItems()
	{
		this.soldOut = false;
		
		DateTime currentTime = System.DateTime.Now;
		
		PlayerSaveDataManager.StoreList storeList
			= PlayerSaveDataManager.Instance.GetStoreItemList();
		bool newList = true;

		// A fresh list is built on the sold-out flag from the last build, on an empty list, or on
		// a list at least 604800 seconds past TimeSaleStart. Otherwise the stored items and sale
		// start are kept, so the timer keeps counting from the original start.
		if(PlayerSaveDataManager.Instance.StoreSoldOut)
		{
			storeList.ClearList();
			CreateNewStoreList(storeList);
		}
		else if(storeList.GetNumberItems() == 0 || (currentTime - storeList.TimeSaleStart).TotalSeconds >= kStoreSaleDuration)
		{
			storeList.ClearList();
			CreateNewStoreList(storeList);
		}
		else
		{
			newList = false;
		}

		// Panels are built from the stored list whether it is new or reused.
		BuildStoreItems(storeList);
		
		// The sold-out flag is saved so the next Enter builds a new list again. The sold-out text
		// appears only if the list is actually empty; toggling it off then on re-runs its enable
		// handling even if it was already visible.
		if(this.soldOut)
		{
			if(storeList.GetNumberItems() == 0)
			{
				this.soldOutText.SetActive(false);
				this.soldOutText.SetActive(true);
			}
			
			this.productContainer.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			PlayerSaveDataManager.Instance.StoreSoldOut = true;
			PlayerSaveDataManager.Instance.SavePlayerData();
		}
		else
		{
			// The sale start is set to now only for a new list that is not sold out, so a week runs
			// from when the stock was made. The next-stock reminder is rescheduled from that time.
			if(newList)
			{
				UpdateStoreTimer(storeList, currentTime);
			}
			// With stock, the grid sits 100 units lower than in the sold-out layout.
			this.productContainer.transform.localPosition = new Vector3(0f, -100f, 0f);
		}
		
		
		this.timer.SoldOut = this.soldOut;
		
		// The timer is initialised from the stored sale start only while stock remains.
		if(!this.soldOut)
		{
			this.timer.Init(PlayerSaveDataManager.Instance.GetStoreItemList().TimeSaleStart);
		}
	}

	/// <summary>
	/// Stamps the new list's sale start, clears the sold-out flag and saves. With push
	/// notifications on, it clears local notifications, then schedules one reminder
	/// kStoreSaleDuration seconds after currentTime.
	/// </summary>
	void UpdateStoreTimer(PlayerSaveDataManager.StoreList storeList, DateTime currentTime)
	{
		storeList.TimeSaleStart = currentTime;
		
		PlayerSaveDataManager.Instance.StoreSoldOut = false;
		PlayerSaveDataManager.Instance.SavePlayerData();
		
		if(PlayerSaveDataManager.Instance.PushNotificationsEnabled)
		{
			NotificationManager.Instance.ClearLocalNotifications();
			
			DateTime notificationTime = currentTime
				+ new TimeSpan(0, 0, kStoreSaleDuration);
			
			NotificationManager.Instance.SendLocalNotification
				(
					Translator.Instance.Token("notification_new_store_items"),
					notificationTime
				);
		}
	}
	
	void BuildStoreItems(PlayerSaveDataManager.StoreList storeList)
	{
		// Null slots in mItems are skipped; the order of the remaining items sets their grid
		// positions.
		for(int i = 0; i < storeList.mItems.Length; ++i)
		{
			if(storeList.mItems[i] != null)
			{
				CreateStoreProduct(storeList.mItems[i]);
			}
		}
	}

	/// <summary>
	/// True when any configuration uses this exact variant (same object name and variant id) in the
	/// given slot. Such variants are left out of the separately sold stock. For each configuration,
	/// only the branch matching partType is tested.
	/// </summary>
	bool IsVariantIncludedInAnyConfiguration(int variantID, BladeManager.BladePartType partType, string partObjectName)
	{
		BladeConfiguration[] configurations = BladeManager.Instance.GetBladeConfigurations();
		
		for(int i = 0; i < configurations.Length; ++i)
		{
			// Check top parts
			if(partType == BladeManager.BladePartType.TOP)
			{
				string topPartName = configurations[i].GetTopPartId().ObjectName;
				int topPartVariantId = configurations[i].TopVariant;
				
				if(partObjectName == topPartName && variantID == topPartVariantId)
				{
					return true;
				}
			}
			
			// Check middle parts
			if(partType == BladeManager.BladePartType.MIDDLE)
			{
				string middlePartName = configurations[i].GetMiddlePartId().ObjectName;
				int middlePartVariantId = configurations[i].MiddleVariant;
				
				if(partObjectName == middlePartName && variantID == middlePartVariantId)
				{
					return true;
				}
			}
			
			// Check bottom parts
			if(partType == BladeManager.BladePartType.BOTTOM)
			{
				string bottomPartName = configurations[i].GetBottomPartId().ObjectName;
				int bottomPartVariantId = configurations[i].BottomVariant;
				if(partObjectName == bottomPartName && variantID == bottomPartVariantId)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Linear scan matching name and variant only, not part type. It keeps going after a match,
	/// which costs time but does not change the result.
	/// </summary>
	bool IsPartInList(List<PlayerSaveDataManager.StoreList.StoreItem> list, string partName, int variantID)
	{
		bool isInList = false;
		
		foreach(PlayerSaveDataManager.StoreList.StoreItem item in list)
		{
			if(item.mPartName == partName && item.mVariant == variantID)
			{
				isInList = true;
			}
		}
		
		return isInList;
	}
	
	/// <summary>
	/// Gathers candidates into three pools, then fills storeList with at most eight of them.
	/// Variants of each unlocked configuration's top, middle and bottom parts are pooled if locked,
	/// not standard in any configuration and not already pooled. Each locked configuration becomes
	/// one whole-blade item and each locked arena one arena item. Prices are random ints with
	/// exclusive upper bounds: top 5000–5999, middle 4000–4999, bottom 2000–2999, blades
	/// 100000–119999, arenas 200000–249999.
	/// </summary>
	void CreateNewStoreList(PlayerSaveDataManager.StoreList storeList)
	{
		List<PlayerSaveDataManager.StoreList.StoreItem> lockedParts
			= new List<PlayerSaveDataManager.StoreList.StoreItem>();
		List<PlayerSaveDataManager.StoreList.StoreItem> lockedBlades
			= new List<PlayerSaveDataManager.StoreList.StoreItem>();
		List<PlayerSaveDataManager.StoreList.StoreItem> lockedArenas
			= new List<PlayerSaveDataManager.StoreList.StoreItem>();
		
		// Get Blade Configurations
		BladeConfiguration[] bladeConfigurations
			= BladeManager.Instance.GetBladeConfigurations();
		for(int i = 0; i < bladeConfigurations.Length; ++i)
		{
			// If the blade is unlocked, look at parts
			if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked
			   (bladeConfigurations[i].Id))
			{
				// Parts

				// Look at the top
				BladePart part = bladeConfigurations[i].Layer;
				BladeVariant[] variants = part.GetVariants();
				for(int v = 0; v < variants.Length; ++v)
				{
					if(!PlayerSaveDataManager.Instance.IsPartUnlocked
					   (new BladePartId(part.name, variants[v].Id,
					 BladeManager.BladePartType.TOP))
					)
					{
						if(!IsVariantIncludedInAnyConfiguration(
							variants[v].Id,
							BladeManager.BladePartType.TOP,
							part.GetBladePartId().ObjectName)
						)
						{
							if(!IsPartInList(lockedParts, part.gameObject.name, variants[v].Id))
							{
								PlayerSaveDataManager.StoreList.StoreItem item
									= new PlayerSaveDataManager.StoreList.StoreItem
									(part.gameObject.name,
									 BladeManager.BladePartType.TOP, variants[v].Id, UnityEngine.Random.Range(5000, 6000));

								lockedParts.Add(item);
							}
						}
					}
				}

				// Look at the middle
				part = bladeConfigurations[i].Disk;
				if(part.GetBladePartId().ObjectName == "Armed")
				{
					Debug.Log("Armed Disk Found!  Variant Count: " + part.GetVariants().Length);
				}
				
				variants = part.GetVariants();
				
				for(int v = 0; v < variants.Length; ++v)
				{
					if(!PlayerSaveDataManager.Instance.IsPartUnlocked
					 (new BladePartId(part.name, variants[v].Id,
					 BladeManager.BladePartType.MIDDLE)))
					{
						if(!IsVariantIncludedInAnyConfiguration(
							variants[v].Id,
							BladeManager.BladePartType.MIDDLE,
							part.GetBladePartId().ObjectName))
						{
							if(!IsPartInList(lockedParts, part.gameObject.name, variants[v].Id))
							{
								PlayerSaveDataManager.StoreList.StoreItem item
									= new PlayerSaveDataManager.StoreList.StoreItem
									(part.gameObject.name,
									 BladeManager.BladePartType.MIDDLE, variants[v].Id, UnityEngine.Random.Range(4000, 5000));

								lockedParts.Add(item);
							}
						}
					}
				}

				// Look at the bottom.
				part = bladeConfigurations[i].Driver;
				variants = part.GetVariants();
				for(int v = 0; v < variants.Length; ++v)
				{
					if(!PlayerSaveDataManager.Instance.IsPartUnlocked
					   (new BladePartId(part.name, variants[v].Id,
						BladeManager.BladePartType.BOTTOM)))
					{
						if(!IsVariantIncludedInAnyConfiguration(
							variants[v].Id,
							BladeManager.BladePartType.BOTTOM,
							part.GetBladePartId().ObjectName))
						{
							if(!IsPartInList(lockedParts, part.gameObject.name, variants[v].Id))
							{
								PlayerSaveDataManager.StoreList.StoreItem item
									= new PlayerSaveDataManager.StoreList.StoreItem
									(part.gameObject.name,
									 BladeManager.BladePartType.BOTTOM, variants[v].Id, UnityEngine.Random.Range(2000, 3000));

								lockedParts.Add(item);
							}
						}
					}
				}
			}
			else
			{
				// Blades
				PlayerSaveDataManager.StoreList.StoreItem item
					= new PlayerSaveDataManager.StoreList.StoreItem
					(bladeConfigurations[i].gameObject.name,
					 BladeManager.BladePartType.WHOLE, bladeConfigurations[i].Id, UnityEngine.Random.Range(100000, 120000));

				lockedBlades.Add(item);
			}
		}
		
		// Arenas
		ArenaDesc[] arenaDescs = ArenaManager.Instance.GetArenaDescs();
		for(int i = 0; i < arenaDescs.Length; ++i)
		{
			if(!PlayerSaveDataManager.Instance.IsArenaUnlocked
			   (arenaDescs[i].Id))
			{
				PlayerSaveDataManager.StoreList.StoreItem item
					= new PlayerSaveDataManager.StoreList.StoreItem
					("ARENA",
					BladeManager.BladePartType.ARENA, arenaDescs[i].Id, UnityEngine.Random.Range(200000, 250000));

				lockedArenas.Add(item);
			}
		}
		
		// Pick 8 items
		int itemCount = 0;
		// Example: 3 parts, 1 blade and 0 arenas make 4 candidates. If that blade adds no further
		// locked variants, soldOut becomes true, yet the four items are still added below.
		int totalNumberLockedItems = lockedParts.Count + lockedBlades.Count + lockedArenas.Count;

		// If there's 8 or less items, see if it's possible to unlock an entire blade.
		// If not, a rebuild may be triggered on sale finishing (soldOut == true).
		if(totalNumberLockedItems <= 8)
		{
			if(lockedBlades.Count > 0)
			{
				int numLockedVariants = GetNumLockedVariantsInLockedBlades(lockedBlades, lockedParts);
				if(numLockedVariants < 1)
				{					
					soldOut = true;
				}
			}
			else
			{
				soldOut = true;
			}
		}
		
		// One blade
		if(lockedBlades.Count > 0)
		{
			// Selection order is one random blade, one random arena, then parts, remaining blades
			// and remaining arenas until eight. With 10 parts, 2 blades and 3 arenas, that gives 1
			// blade, 1 arena and 6 parts; with no parts, all 5 blades and arenas. Each pick is
			// removed from its pool, so nothing repeats.
			int choice = UnityEngine.Random.Range(0, lockedBlades.Count);
			storeList.AddItem(lockedBlades[choice]);

			lockedBlades.RemoveAt(choice);
			
			itemCount += 1;
		}
		

		// One arena
		if(lockedArenas.Count > 0)
		{
			int choice = UnityEngine.Random.Range(0, lockedArenas.Count);
			storeList.AddItem(lockedArenas[choice]);
			
			lockedArenas.RemoveAt(choice);
			
			itemCount += 1;
		}
		
		// Fill up random parts
		for(; itemCount < 8 && lockedParts.Count > 0;
		    itemCount++)
		{
			int choice = UnityEngine.Random.Range(0, lockedParts.Count);
			storeList.AddItem(lockedParts[choice]);

			lockedParts.RemoveAt(choice);
		}
				
		// Fill up random blades
		for(; itemCount < 8 && lockedBlades.Count > 0;
		    itemCount++)
		{
			int choice = UnityEngine.Random.Range(0, lockedBlades.Count);
			storeList.AddItem(lockedBlades[choice]);

			lockedBlades.RemoveAt(choice);
		}

		// Fill up random arenas
		for(; itemCount < 8 && lockedArenas.Count > 0;
		    itemCount++)
		{
			int choice = UnityEngine.Random.Range(0, lockedArenas.Count);
			storeList.AddItem(lockedArenas[choice]);
			
			lockedArenas.RemoveAt(choice);
		}

		// Saves after filling; GetStoreItems saves again on the sold-out or new-list path.
		PlayerSaveDataManager.Instance.SavePlayerData();
	}
	
	/// <summary>
	/// Counts the distinct top, middle and bottom variants of the locked blades that are still
	/// locked, not standard in any configuration and absent from lockedParts. Items built here
	/// carry cost 0 and serve only the count. A result of 0 with eight or fewer candidates marks
	/// the store sold out.
	/// </summary>
	int GetNumLockedVariantsInLockedBlades(List<PlayerSaveDataManager.StoreList.StoreItem> lockedBlades, List<PlayerSaveDataManager.StoreList.StoreItem> lockedParts)
	{
		List<PlayerSaveDataManager.StoreList.StoreItem> lockedVariants
			= new List<PlayerSaveDataManager.StoreList.StoreItem>();

		for(int i = 0; i < lockedBlades.Count; ++i)
		{			
			BladeConfiguration configuration
				= BladeManager.Instance.GetBladeConfiguration(lockedBlades[i].mVariant);
			
			BladeLayer topPart = configuration.Layer;
			
			BladeVariant[] topVariants = topPart.GetVariants();
			
			foreach(BladeVariant topVariant in topVariants)
			{
				if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(topPart.GetBladePartId().ObjectName, topVariant.Id,
				                                                  BladeManager.BladePartType.TOP)))
				{
					if(!IsVariantIncludedInAnyConfiguration(
						topVariant.Id,
						BladeManager.BladePartType.TOP,
						topPart.GetBladePartId().ObjectName))
					{
						// Checked against both this method's list and the pooled parts, so each
						// variant is counted once.
						bool alreadyAdded = false;
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem storeTopPart in lockedVariants)
						{
							if(storeTopPart.mPartName == topPart.gameObject.name && storeTopPart.mVariant == topVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem lockedPart in lockedParts)
						{
							if(lockedPart.mPartName == topPart.gameObject.name && lockedPart.mVariant == topVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						if(!alreadyAdded)
						{
							PlayerSaveDataManager.StoreList.StoreItem storeTopPart = new PlayerSaveDataManager.StoreList.StoreItem(topPart.gameObject.name,
								BladeManager.BladePartType.TOP, topVariant.Id, 0);
							
							lockedVariants.Add(storeTopPart);
						}
					}
				}
			}
			
			
			// Middle Parts
			BladeDisk middlePart = configuration.Disk;
			
			BladeVariant[] middleVariants = middlePart.GetVariants();
			
			foreach(BladeVariant middleVariant in middleVariants)
			{
				if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(middlePart.GetBladePartId().ObjectName, middleVariant.Id,
				                                                  BladeManager.BladePartType.MIDDLE)))
				{
					if(!IsVariantIncludedInAnyConfiguration(
						middleVariant.Id,
						BladeManager.BladePartType.MIDDLE,
						middlePart.GetBladePartId().ObjectName))
					{
						bool alreadyAdded = false;
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem storeMiddlePart in lockedVariants)
						{
							if(storeMiddlePart.mPartName == middlePart.gameObject.name && storeMiddlePart.mVariant == middleVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem lockedPart in lockedParts)
						{
							if(lockedPart.mPartName == middlePart.gameObject.name && lockedPart.mVariant == middleVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						if(!alreadyAdded)
						{
							PlayerSaveDataManager.StoreList.StoreItem storeMiddlePart = new PlayerSaveDataManager.StoreList.StoreItem(middlePart.gameObject.name,
								                                                  BladeManager.BladePartType.MIDDLE, middleVariant.Id, 0);
							
							lockedVariants.Add(storeMiddlePart);
						}
					}
				}
			}
			
			// Bottom Parts
			BladeDriver bottomPart = configuration.Driver;
			
			BladeVariant[] bottomVariants = bottomPart.GetVariants();
			
			foreach(BladeVariant bottomVariant in bottomVariants)
			{
				if(!PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(bottomPart.GetBladePartId().ObjectName, bottomVariant.Id,
				                                                  BladeManager.BladePartType.BOTTOM)))
				{
					if(!IsVariantIncludedInAnyConfiguration(
						bottomVariant.Id,
						BladeManager.BladePartType.BOTTOM,
						bottomPart.GetBladePartId().ObjectName))
					{
						bool alreadyAdded = false;
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem storeBottomPart in lockedVariants)
						{
							if(storeBottomPart.mPartName == bottomPart.gameObject.name && storeBottomPart.mVariant == bottomVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						foreach(PlayerSaveDataManager.StoreList.StoreItem lockedPart in lockedParts)
						{
							if(lockedPart.mPartName == bottomPart.gameObject.name && lockedPart.mVariant == bottomVariant.Id)
							{
								alreadyAdded = true;
							}
						}
						
						if(!alreadyAdded)
						{
							PlayerSaveDataManager.StoreList.StoreItem storeBottomPart = new PlayerSaveDataManager.StoreList.StoreItem(bottomPart.gameObject.name,
								BladeManager.BladePartType.BOTTOM, bottomVariant.Id, 0);
							
							lockedVariants.Add(storeBottomPart);
						}
					}
				}
			}
		}
		
		return lockedVariants.Count;
	}
	
	/// <summary>
	/// Placement comes from products.Count (n) before adding: row n / 4, column n % 4, at x = 76.25
	/// + 170 × column and y = -36 - 170 × row. The sixth item (n = 5) lands at (246.25, -206).
	/// Adding to products right after reading Count keeps the next index correct.
	/// </summary>
	void CreateStoreProduct(PlayerSaveDataManager.StoreList.StoreItem storeItem)
	{
		float horizDistance = 170;
		float vertDistance = -170;

		int rowIndex = products.Count / 4;
		int colIndex = products.Count % 4;

		GameObject productPanelObj = GameObject.Instantiate(productPanelPrefab);
		
		StoreProductController storeProduct = productPanelObj.GetComponent<StoreProductController>();

		products.Add(storeProduct);

		productPanelObj.transform.SetParent(productContainer.transform);

		RectTransform productRect = productPanelObj.GetComponent<RectTransform>();
		productRect.localPosition = Vector3.zero;
		
		productRect.anchoredPosition = new Vector2(76.25f + (colIndex * horizDistance), -36 + (rowIndex * vertDistance));

		// Copies the container's scale so panels match its size after reparenting.
		productRect.localScale = productContainer.GetComponent<RectTransform>().localScale;

		// An item already unlocked, for example after the list was made, is passed to its panel
		// with cost 0.
		switch(storeItem.mPartType)
		{
			case BladeManager.BladePartType.TOP:
			if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.TOP)))
			{
				storeItem.mCost = 0;
			}
			
			storeProduct.Init(BladeManager.Instance.GetBladeTop(new BladePartId(storeItem.mPartName,
				                                                                                               storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
			break;
		case BladeManager.BladePartType.MIDDLE:
			if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.MIDDLE)))
			{
				storeItem.mCost = 0;
			}
			
			storeProduct.Init(BladeManager.Instance.GetBladeMiddle(new BladePartId(storeItem.mPartName,
				                                                                                               storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
			break;
		case BladeManager.BladePartType.BOTTOM:
			if(PlayerSaveDataManager.Instance.IsPartUnlocked(new BladePartId(storeItem.mPartName, storeItem.mVariant, BladeManager.BladePartType.BOTTOM)))
			{
				storeItem.mCost = 0;
			}
			
			storeProduct.Init(BladeManager.Instance.GetBladeBottom(new BladePartId(storeItem.mPartName,
				                                                                                               storeItem.mVariant, storeItem.mPartType)), storeItem.mVariant, storeItem.mCost);
			break;
		case BladeManager.BladePartType.WHOLE:
			if(PlayerSaveDataManager.Instance.IsConfigurationUnlocked(storeItem.mVariant))
			{
				storeItem.mCost = 0;
			}
			
			storeProduct.Init(BladeManager.Instance.GetBladeConfiguration(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
			break;
		case BladeManager.BladePartType.ARENA:
			if(PlayerSaveDataManager.Instance.IsArenaUnlocked(storeItem.mVariant))
			{
				storeItem.mCost = 0;
			}
			storeProduct.Init(ArenaManager.Instance.GetArenaDescs(storeItem.mVariant), storeItem.mVariant, storeItem.mCost);
			break;
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Overview is tested first. A press from confirmation therefore only returns to overview
	/// instead of also closing the dialog.
	/// </summary>
	public void ClosePressed()
	{
		if (this.model.Mode == "overview")
		{
			GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
			DialogManager.Instance.Hide("StoreDialog");
		}
		if (this.model.Mode == "confirmation")
		{
			this.model.Mode = "overview";
		}
	}
	
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		this.model.RemoveEventListener("purchaseMade", onPurchaseMade);
		this.model.RemoveEventListener("change", onModelChange);

		// Panels are killed here and rebuilt on the next Enter.
		for(int i = 0; i < products.Count; i++)
		{
			products[i].Kill();
		}

		this.Exited();
	}
	
	/// <summary>
	/// Deducts model.price first, then unlocks according to which model field is set, tested in the
	/// order arena, blade configuration, part. The unlock and analytics calls sit inside the
	/// product loop, so they run once per panel matching the purchase. Ends by saving and
	/// refreshing the coin display.
	/// </summary>
	private void onPurchaseMade()
	{
		List<PlayerSaveDataManager.BladeSlot> slots
			= PlayerSaveDataManager.Instance.mBladeSlots;

		PlayerSaveDataManager.Instance.ModifyPoints(-this.model.price);

		if (StoreModel.Instance.arenaDesc != null)
		{
			for (int i = 0; i < this.products.Count; i++)
			{
				if (this.products[i].arenaDesc == StoreModel.Instance.arenaDesc)
				{
					this.products[i].Disable();
					
					PlayerSaveDataManager.Instance.UnlockArena(StoreModel.Instance.arenaDesc.Id);
					AnalyticsManager.Instance.RecordArenaPurchase(StoreModel.Instance.arenaDesc.Id, false);
				}
			}
		}
		else if (StoreModel.Instance.bladeConfiguration != null)
		{
			for (int i = 0; i < this.products.Count; i++)
			{
				if (this.products[i].bladeConfiguration == StoreModel.Instance.bladeConfiguration)
				{
					this.products[i].Disable();
					
					// A bought blade is stored as a description built from the configuration's
					// three part ids and 1, 1, 1, tagged with the configuration id.
					BladeDescription bladeDescription = new BladeDescription
					(
						StoreModel.Instance.bladeConfiguration.GetTopPartId(),
						StoreModel.Instance.bladeConfiguration.GetMiddlePartId(),
						StoreModel.Instance.bladeConfiguration.GetBottomPartId(),
						1, 1, 1
					);
					bladeDescription.Id = StoreModel.Instance.bladeConfiguration.Id;
					
					// record analytic
					AnalyticsManager.Instance.RecordBladePurchase(StoreModel.Instance.bladeConfiguration.ProjectNumItemName, StoreModel.Instance.bladeConfiguration.Id, false);

					PlayerSaveDataManager.Instance.AddBlade(bladeDescription, false);
				}
			}
		}
		else
		{
			for (int i = 0; i < this.products.Count; i++)
			{
				if (this.products[i].mainPart == this.model.purchasedPart)
				{
					this.products[i].Disable();
					
					// A part purchase adds the variant to the blade database, records it and
					// equips it.
					PlayerSaveDataManager.Instance.GetBladeDatabase().AddVariant(model.purchasedPart.GetBladePartId());
					
					AnalyticsManager.Instance.RecordVariantPurchase(model.purchasedPart.PartName,
						model.purchasedPart.GetBladePartId().VariantId);

					PlayerSaveDataManager.Instance.EquipVariant(this.model.purchasedPart.GetBladePartId());
				}
			}
		}
		
		PlayerSaveDataManager.Instance.SavePlayerData();
		currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
	}
	
	private void CloseProductPanel()
	{
		for (var i = 0; i < this.products.Count; i++)
		{
			this.products[i].Close();
		}

		this.currencyPanel.Coins = PlayerSaveDataManager.Instance.GetNumPoints();
	}
	
	private void OpenProductPanel()
	{
		for (var i = 0; i < this.products.Count; i++)
		{
			// Passes a delay argument of i × 0.05, so the eighth panel (i = 7) gets 0.35.
			this.products[i].Open(i * 0.05f);
		}
	}

	private void onModelChange()
	{
		Debug.Log("model change: " + this.model.Mode);
		// Confirmation closes the grid and opens the overlay with the model's current blade,
		// configuration, arena and price. Overview reopens the grid and closes the overlay only if
		// it is open.
		switch(this.model.Mode)
		{
		case "confirmation":
			CloseProductPanel();
			this.confirmationOverlay.Open(
				StoreModel.Instance.confirmBlade,
				StoreModel.Instance.bladeConfiguration,
				StoreModel.Instance.arenaDesc,
				StoreModel.Instance.price);
			break;
		case "overview":
			OpenProductPanel();
			
			if(this.confirmationOverlay.IsOpen)
			{
				this.confirmationOverlay.Close();
			}
			break;
		}
	}
}
