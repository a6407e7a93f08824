/*
 * Lays out a horizontal gallery of buttons, one per preset configuration, and fills three part
 * dropdowns from assets under Resources. Picking a gallery entry pushes its parts into the
 * dropdowns, while picking a dropdown entry directly goes through PartChanged. Both paths end in
 * RefreshModelAndStats, which reloads the preview and the stat gauges. The updatingConfiguration
 * flag stops the three dropdown writes in SelectConfiguration from each triggering a refresh.
 * BuildBlade turns whatever the dropdowns currently show into a blade.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BladeCustomizer : MonoBehaviour
{
	public const int MAX_ATTACK = 9;
	public const int MAX_DEFENSE = 10;
	public const int MAX_STAMINA = 10;
	public const int MAX_WEIGHT = 9;
	public const int MAX_AGILITY = 10;
		
	public BladeDisplay Display;
	public RectTransform GalleryArea;
	
	public Dropdown LayerSelector;
	public Dropdown DiskSelector;
	public Dropdown DriverSelector;
	
	/// <summary>
	/// Presets from BladeManager; Start indexes the first one, so at least one must exist.
	/// </summary>
	private BladeConfiguration[] configurations;
	
	public Image AttackGauge;
	public Image DefenseGauge;
	public Image StaminaGauge;
	public Image WeightGauge;
	public Image AgilityGauge;
	public Image BurstGauge;
	
	/// <summary>
	/// Parallel to the dropdown options: option i of each dropdown is added from element i, so a
	/// dropdown value indexes straight into its array.
	/// </summary>
	BladeLayer[] layers;
	BladeDisk[] disks;
	BladeDriver[] drivers;
	
	/// <summary>
	/// True while SelectConfiguration writes all three dropdowns, so PartChanged skips the
	/// intermediate refreshes and a single refresh runs at the end.
	/// </summary>
	private bool updatingConfiguration;
	
	private void Start()
	{
		configurations = BladeManager.Instance.GetBladeConfigurations();
		
		// Each button is 100 wide, and its anchors are pinned at x 0.5, so the button centres sit
		// at 50, 150, 250 and so on to the right of the gallery's horizontal middle.
		float size = 100f;
		float left = size / 2;
		
		for (int i = 0; i < configurations.Length; i++)
		{
			// Copied into a loop-local variable so each lambda captures its own configuration
			// rather than a shared loop variable.
			BladeConfiguration currentConfiguration = configurations[i];
			
			GameObject container = new GameObject("BladeButton");

			Button button = container.AddComponent<Button>();
			button.onClick.AddListener(() => SelectConfiguration(currentConfiguration));

			RectTransform rect = container.AddComponent<RectTransform>();
			rect.anchorMin = new Vector2(0.5f, 0);
			rect.anchorMax = new Vector2(0.5f, 1);
			rect.sizeDelta = new Vector2(size, 0);
			rect.anchoredPosition = new Vector2(left, 0);
			
			Image oBackgroundImage = container.AddComponent<Image>();
			oBackgroundImage.raycastTarget = true;
			oBackgroundImage.color = Color.clear;
			
			BladeDisplay display = container.AddComponent<BladeDisplay>();
			display.Load(configurations[i].Layer, configurations[i].Disk, configurations[i].Driver);
			
			container.transform.SetParent(GalleryArea.transform, false);
			
			left += size;
		}
		
		layers = Resources.LoadAll<BladeLayer>("BladeParts/Layers");
		foreach(BladeLayer layer in layers)
		{
			LayerSelector.options.Add(new Dropdown.OptionData(layer.name));
		}
		
		disks = Resources.LoadAll<BladeDisk>("BladeParts/Disks");
		foreach(BladeDisk disk in disks)
		{
			DiskSelector.options.Add(new Dropdown.OptionData(disk.name));
		}
		
		drivers = Resources.LoadAll<BladeDriver>("BladeParts/Drivers");
		foreach(BladeDriver driver in drivers)
		{
			DriverSelector.options.Add(new Dropdown.OptionData(driver.name));
		}
		
		// Hack to clear them to -1, then go to 0 so that we can actuall fire the events.
		LayerSelector.value = -1;
		LayerSelector.value = 0;
		
		DiskSelector.value = -1;
		DiskSelector.value = 0;
		
		DriverSelector.value = -1;
		DriverSelector.value = 0;
		
		// Listeners are attached only after the initial resets, so those value writes do not call
		// PartChanged.
		LayerSelector.onValueChanged.AddListener(PartChanged);
		DiskSelector.onValueChanged.AddListener(PartChanged);
		DriverSelector.onValueChanged.AddListener(PartChanged);
		
		// Makes the first preset the starting selection; this fails if configurations is empty.
		SelectConfiguration(configurations[0]);
	}
	
	private void SelectConfiguration(BladeConfiguration configuration)
	{
		updatingConfiguration = true;
		LayerSelector.value = FindOptionName(LayerSelector, configuration.Layer.name);
		DiskSelector.value = FindOptionName(DiskSelector, configuration.Disk.name);
		DriverSelector.value = FindOptionName(DriverSelector, configuration.Driver.name);

		RefreshModelAndStats();
		updatingConfiguration = false;
	}
	
	private void PartChanged(int newIndex)
	{
		if (updatingConfiguration)
			return;
		
		RefreshModelAndStats();
	}
	
	/// <summary>
	/// Linear search by option text that returns the first matching index, or -1 when no option has
	/// that name.
	/// </summary>
	private static int FindOptionName(Dropdown dropdown, string name)
	{
		for(int i=0; i<dropdown.options.Count; i++)
		{
			if (dropdown.options[i].text == name)
				return i;
		}
		
		return -1;
	}
	
	private void RefreshModelAndStats()
	{
		BladeLayer layer = layers[LayerSelector.value];
		BladeDisk disk = disks[DiskSelector.value];
		BladeDriver driver = drivers[DriverSelector.value];
		
		Display.Load(layer, disk, driver);
		
		// Each gauge is the sum of the three parts' stat scaled by 0.1, so 3 + 4 + 2 = 9 gives
		// 0.9; Image.fillAmount clamps the result to 0..1.
		AttackGauge.fillAmount = (layer.Attack + disk.Attack + driver.Attack) * 0.1f;
		DefenseGauge.fillAmount = (layer.Defense + disk.Defense + driver.Defense) * 0.1f;
		StaminaGauge.fillAmount = (layer.Stamina + disk.Stamina + driver.Stamina) * 0.1f;
		WeightGauge.fillAmount = (layer.Weight + disk.Weight + driver.Weight) * 0.1f;
		AgilityGauge.fillAmount = (layer.Agility + disk.Agility + driver.Agility) * 0.1f;
		// Burst is scaled by 0.2, so a total of 4 already fills 0.8 of its gauge.
		BurstGauge.fillAmount = (layer.Burst + disk.Burst + driver.Burst) * 0.2f;
	}
	
	/// <summary>
	/// Reads the dropdown selections rather than the last gallery pick, so any dropdown edits made
	/// after choosing a preset are included.
	/// </summary>
	public BeyBlade BuildBlade(int id)
	{
		BladeLayer layer = layers[LayerSelector.value];
		BladeDisk disk = disks[DiskSelector.value];
		BladeDriver driver = drivers[DriverSelector.value];
		
		return BladeManager.Instance.CreateBeyBlade(id,true, 
		                                            new BladeDescription(layer.GetBladePartId(), disk.GetBladePartId(), driver.GetBladePartId(), 0, 0, 0));
	}
}
