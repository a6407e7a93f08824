/*
 * Keeps one shared registry of blade parts and the two blades in play. Initialize loads layer,
 * disk and driver prefabs from Resources into three definition tables (top, middle, bottom), keeps
 * only the enabled configurations, and registers a handler for CREATE_BLADE network messages. That
 * handler builds a BeyBlade and puts it in the local or the remote slot. Once both slots are
 * filled, the non-client side starts the battle intro. The per-frame calls pass to both blades,
 * and the lookup, cycling and random-pick methods read the tables. Initialize must run before any
 * of these, because the tables are unset until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class BladeManager 
{
	public enum BladePartType
	{
		TOP,
		MIDDLE,
		BOTTOM,
		WHOLE,
		ARENA,
	};
	
	/// <summary>
	/// Holds the summed raw amounts of one top, middle and bottom part, plus getters that scale
	/// each part by its level. SetStats must run first, because every getter reads the stored part
	/// references without a null check.
	/// </summary>
	public class BladeStats
	{
		public float Attack;
		public float Defense;
		public float Stamina;
		public float Weight;
		public float Agility;
		public float Burst;
		
		private BladePart mTop;
		private BladePart mMiddle;
		private BladePart mBottom;
		
		public BladeStats()
		{
		}
		
		/// <summary>
		/// The part references are stored even when some are null, but the six sums are only
		/// recomputed when all three are present. Otherwise the fields keep their earlier values,
		/// or zero on a fresh object.
		/// </summary>
		public void SetStats(BladePart top, BladePart middle, BladePart bottom)
		{
			mTop = top;
			mMiddle = middle;
			mBottom = bottom;
			
			if(top != null && middle != null && bottom != null)
			{
				Attack  = (top.AttackAmount + middle.AttackAmount + bottom.AttackAmount);
				Defense = (top.DefenseAmount + middle.DefenseAmount + bottom.DefenseAmount);
				Stamina = (top.StaminaAmount + middle.StaminaAmount + bottom.StaminaAmount);
				Weight  = (top.WeightAmount + middle.WeightAmount + bottom.WeightAmount);
				Agility = (top.AgilityAmount + middle.AgilityAmount + bottom.AgilityAmount);
				Burst   = (top.BurstAmount + middle.BurstAmount + bottom.BurstAmount);
			}
		}
		
		/// <summary>
		/// Each part's Attack is scaled by 0.1 and by its own level bonus, and the three results
		/// are added. It reads the parts' Attack, not the AttackAmount sum kept by SetStats. For
		/// example, Attack values 30, 20 and 10, each with a bonus of 1.0, give 3 + 2 + 1 = 6.
		/// </summary>
		public float GetAttack(int topLevel, int middleLevel, int bottomLevel)
		{
			float attack = (mTop.Attack*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						   (mMiddle.Attack*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						   (mBottom.Attack*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return attack;
		}
		
		/// <summary>
		/// Uses the same scheme as GetAttack, with each part's Defense scaled by 0.1 and its level
		/// bonus.
		/// </summary>
		public float GetDefense(int topLevel, int middleLevel, int bottomLevel)
		{
			float defense = (mTop.Defense*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						    (mMiddle.Defense*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						    (mBottom.Defense*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return defense;
		}
		
		/// <summary>
		/// Uses the same per-part 0.1 times level-bonus sum, applied to Stamina.
		/// </summary>
		public float GetStamina(int topLevel, int middleLevel, int bottomLevel)
		{
			float stamina = (mTop.Stamina*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						    (mMiddle.Stamina*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						    (mBottom.Stamina*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return stamina;
		}
		
		/// <summary>
		/// Uses the same per-part 0.1 times level-bonus sum, applied to Weight.
		/// </summary>
		public float GetWeight(int topLevel, int middleLevel, int bottomLevel)
		{
			float weight = (mTop.Weight*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						   (mMiddle.Weight*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						   (mBottom.Weight*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return weight;
		}
		
		/// <summary>
		/// Uses the same per-part 0.1 times level-bonus sum, applied to Agility.
		/// </summary>
		public float GetAgility(int topLevel, int middleLevel, int bottomLevel)
		{
			float agility= (mTop.Agility*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						   (mMiddle.Agility*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						   (mBottom.Agility*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return agility;
		}
		
		/// <summary>
		/// Uses the same per-part 0.1 times level-bonus sum, applied to Burst.
		/// </summary>
		public float GetBurst(int topLevel, int middleLevel, int bottomLevel)
		{
			float burst = (mTop.Burst*0.1f)*PlayerSaveDataManager.GetLevelBonus(topLevel) + 
						  (mMiddle.Burst*0.1f)*PlayerSaveDataManager.GetLevelBonus(middleLevel) +
						  (mBottom.Burst*0.1f)*PlayerSaveDataManager.GetLevelBonus(bottomLevel);
						   
			return burst;
		}
	};
	
	/// <summary>
	/// The instance is created on the first read of Instance and reused after that.
	/// </summary>
	private static BladeManager s_Instance;
	
	public static BladeManager Instance
	{
		get
		{
			if(s_Instance == null)
				s_Instance = new BladeManager();
			
			return s_Instance;
		}
	}
	
#region ********* Public Member Methods ***************
	
	/// <summary>
	/// Builds one BladePartDef per loaded prefab, keeping the order in which Resources returns
	/// them. That order is the order the Prev/Next methods step through.
	/// </summary>
	public void Initialize()
	{
		mBladeManagerRootObj = new GameObject("BladeManager");
		// Every BeyBlade made by CreateBeyBlade is cloned from this prefab.
		mBeyBladeHolder = Resources.Load<GameObject>("BladeParts/BeyBladeHolder");
		
		BladeLayer[] layers = Resources.LoadAll<BladeLayer>("BladeParts/Layers");
		if(layers != null)
		{
			List<BladePartDef> layerDefs = new List<BladePartDef>();
			
			for(int i=0; i<layers.Length; i++)
			{
				BladePartDef def = new BladePartDef(layers[i]);
				layerDefs.Add(def);
				
				BladeVariant[] variants = layers[i].GetComponents<BladeVariant>();
				if(variants != null && variants.Length > 0)
				{
					for(int v=0; v<variants.Length; v++)
					{
						// Each BladeVariant component on the prefab adds its Id as a variant, in
						// component order, so variant index 0 is the first component's Id.
						def.AddVariant(variants[v].Id);
					}
				}
				else
				{
					// A prefab with no BladeVariant components still gets variant 0. This means
					// every def has at least one variant, and the many
					// GetPartIdWithVariantIndex(0) calls rely on that.
					def.AddVariant(0);
				}
			}
			
			// mTopDefs is only assigned when at least one layer was loaded. With an empty folder
			// it stays unset.
			if(layerDefs.Count > 0)
				mTopDefs = layerDefs.ToArray();
				
			mTopObjs = new GameObject[layers.Length];
		}
		
		BladeDisk[] disks = Resources.LoadAll<BladeDisk>("BladeParts/Disks");
		if(disks != null)
		{
			List<BladePartDef> diskDefs = new List<BladePartDef>();
			
			for(int i=0; i<disks.Length; i++)
			{
				BladePartDef def = new BladePartDef(disks[i]);
				diskDefs.Add(def);
				
				BladeVariant[] variants = disks[i].GetComponents<BladeVariant>();
				if(variants != null && variants.Length > 0)
				{
					for(int v=0; v<variants.Length; v++)
					{
						def.AddVariant(variants[v].Id);
					}
				}
				else
				{
					def.AddVariant(0);
				}
			}
			
			if(diskDefs.Count > 0)
				mMiddleDefs = diskDefs.ToArray();
				
			mMiddleObjs = new GameObject[disks.Length];
		}
		
		BladeDriver[] drivers = Resources.LoadAll<BladeDriver>("BladeParts/Drivers");
		if(drivers != null)
		{
			List<BladePartDef> driverDefs = new List<BladePartDef>();
			
			for(int i=0; i<drivers.Length; i++)
			{
				BladePartDef def = new BladePartDef(drivers[i]);
				driverDefs.Add(def);
			
				BladeVariant[] variants = drivers[i].GetComponents<BladeVariant>();
				if(variants != null && variants.Length > 0)
				{
					for(int v=0; v<variants.Length; v++)
					{
						def.AddVariant(variants[v].Id);
					}
				}
				else
				{
					def.AddVariant(0);
				}
			}
			
			if(driverDefs.Count > 0)
				mBottomDefs = driverDefs.ToArray();
				
			mBottomObjs = new GameObject[drivers.Length];
		}
		
		// Two passes are used so that the array is sized to exactly the enabled configurations and
		// keeps their load order. The first pass counts them and the second fills them in.
		int numConfigs = 0;
		BladeConfiguration[] configurations = Resources.LoadAll<BladeConfiguration>("BladeParts/Configurations");
		for(int i=0; i<configurations.Length; i++)
		{
			if(configurations[i].IsEnabled)
				numConfigs++;
		}
		mConfigurations = new BladeConfiguration[numConfigs];
		
		numConfigs = 0;
		for(int i=0; i<configurations.Length; i++)
		{
			if(configurations[i].IsEnabled)
			{
				mConfigurations[numConfigs] = configurations[i];

				// Each enabled configuration's three parts are initialized here, once, while they
				// are being copied in.
				mConfigurations[numConfigs].Layer.Initialize();
				mConfigurations[numConfigs].Disk.Initialize();
				mConfigurations[numConfigs].Driver.Initialize();
				
				numConfigs++;
			}
		}
		
		// From now on, every received CREATE_BLADE message is routed to HandleCreateBladeMessage.
		NetworkMessageManager.Instance.RegisterMessageHandler(NetworkMessageBase.MessageTypes.CREATE_BLADE, new CreateBladeMessage(), HandleCreateBladeMessage, null);
	}
	
	/// <summary>
	/// StartUpdate, EndUpdate, SetInterpolatedPos and Update all call the local blade first and
	/// then the remote blade, skipping any empty slot.
	/// </summary>
	public void StartUpdate()
	{
		if(mLocalBlade != null)
		{
			mLocalBlade.StartUpdate();
		}
		
		if(mRemoteBlade != null)
		{
			mRemoteBlade.StartUpdate();
		}
	}
	
	public void EndUpdate()
	{
		if(mLocalBlade != null)
		{
			mLocalBlade.EndUpdate();
		}
		
		if(mRemoteBlade != null)
		{
			mRemoteBlade.EndUpdate();
		}
	}
	
	/// <summary>
	/// The same interpolation factor t is passed unchanged to both blades.
	/// </summary>
	public void SetInterpolatedPos(float t)
	{
		if(mLocalBlade != null)
		{
			mLocalBlade.SetInterpolatedPos(t);
		}
		
		if(mRemoteBlade != null)
		{
			mRemoteBlade.SetInterpolatedPos(t);
		}
	}
	
	public void Update(float dTime)
	{
		if(mLocalBlade != null)
		{
			mLocalBlade.DoUpdate(dTime);
		}
		
		if(mRemoteBlade != null)
		{
			mRemoteBlade.DoUpdate(dTime);
		}
	}
	
	/// <summary>
	/// Each blade is destroyed and its GameObject removed. The slot is then set to null so the
	/// per-frame forwarding skips it.
	/// </summary>
	public void ClearBlades()
	{
		if(mLocalBlade != null)
		{
			mLocalBlade.Destroy();
			DestroyBeyBlade(mLocalBlade);
			mLocalBlade = null;
		}
		
		if(mRemoteBlade != null)
		{
			mRemoteBlade.Destroy();
			DestroyBeyBlade(mRemoteBlade);
			mRemoteBlade = null;
		}
	}
	
	/// <summary>
	/// Clones the holder prefab, which must carry a BeyBlade component. The new blade starts
	/// INACTIVE. It is not placed in either slot, so callers must pass it to SetLocalBlade or
	/// SetRemoteBlade.
	/// </summary>
	public BeyBlade CreateBeyBlade(int id, bool isLocal, BladeDescription description)
	{
		GameObject bladeObj = GameObject.Instantiate(mBeyBladeHolder);
		
		BeyBlade blade = bladeObj.GetComponent<BeyBlade>();
		blade.Initialize(id, isLocal, description);
		blade.SetState(BeyBlade.BeyBladeState.INACTIVE);
		
		return blade;
	}
	
	public void DestroyBeyBlade(BeyBlade blade)
	{
		// Unity carries out GameObject.Destroy at the end of the current frame, not immediately.
		GameObject.Destroy(blade.gameObject);
	}
	
	public void SetLocalBlade(BeyBlade blade)
	{
		mLocalBlade = blade;
	}
	
	public BeyBlade GetLocalBlade()
	{
		return mLocalBlade;
	}
	
	public void SetRemoteBlade(BeyBlade blade)
	{
		mRemoteBlade = blade;
	}
	
	public BeyBlade GetRemoteBlade()
	{
		return mRemoteBlade;
	}
	
	/// <summary>
	/// Any argument that is not the local blade, including null, gets the local blade back.
	/// </summary>
	public BeyBlade GetOtherBlade(BeyBlade blade)
	{
		if(blade == mLocalBlade)
			return mRemoteBlade;
			
		return mLocalBlade;
	}
	
	/// <summary>
	/// The local slot must be filled. Any id that does not match the local blade returns the remote
	/// blade, even when the remote blade's id is different.
	/// </summary>
	public BeyBlade GetBladeById(int id)
	{
		if(mLocalBlade.Id == id)
			return mLocalBlade;
		
		return mRemoteBlade;
	}
	
	public BladeConfiguration[] GetBladeConfigurations()
	{
		return mConfigurations;
	}
	
	public int GetNumBladeTops()
	{
		return mTopDefs.Length;
	}
	
	/// <summary>
	/// Finds the current top by ObjectName and then steps backward, wrapping from index 0 to the
	/// last index. The current def itself is never revisited. With allBlades set, it returns
	/// variant 0 of the immediate neighbour. Otherwise it returns the first unlocked variant of the
	/// nearest earlier def, skipping defs whose variants are all locked. For example, with four
	/// tops and the current at 0, it checks 3, 2 and 1.
	/// </summary>
	public BladePartId GetPrevTop(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mTopDefs.Length; i++)
		{
			if(mTopDefs[i].ObjectName == id.ObjectName)
			{
				int index = i-1;
				if(index < 0)
				{
					index = mTopDefs.Length-1;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mTopDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mTopDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mTopDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mTopDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index--;
					if(index < 0)
					{
						index = mTopDefs.Length-1;
					}
				}
			}
		}
		
		// This is reached when the name is unknown, when only one top exists, or when no other top
		// has an unlocked variant. Tops fall back to variant 0 of the first top, while the middle
		// and bottom versions return the given id.
		return mTopDefs[0].GetPartIdWithVariantIndex(0);
	}
	
	/// <summary>
	/// This mirrors GetPrevTop but steps forward, wrapping from the last index to 0. For example,
	/// with four tops and the current at 2, it checks 3, 0 and 1.
	/// </summary>
	public BladePartId  GetNextTop(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mTopDefs.Length; i++)
		{
			if(mTopDefs[i].ObjectName == id.ObjectName)
			{
				int index = i+1;
				if(index >= mTopDefs.Length)
				{
					index = 0;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mTopDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mTopDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mTopDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mTopDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index++;
					if(index >= mTopDefs.Length)
					{
						index = 0;
					}
				}
			}
		}
		
		return mTopDefs[0].GetPartIdWithVariantIndex(0);
	}
	
	/// <summary>
	/// An unmatched name falls back to the first top's prefab rather than null.
	/// </summary>
	public BladeLayer GetBladeTop(BladePartId id)
	{
		for(int i=0; i<mTopDefs.Length; i++)
		{
			if(mTopDefs[i].ObjectName == id.ObjectName)
			{
				return (BladeLayer)mTopDefs[i].Part;
			}
		}
		
		return (BladeLayer)mTopDefs[0].Part;
	}
	
	/// <summary>
	/// The index must be between 0 and GetNumBladeTops() - 1. It is not checked here.
	/// </summary>
	public BladeLayer GetBladeTop(int index)
	{
		return (BladeLayer)mTopDefs[index].Part;
	}
	
	/// <summary>
	/// Cloning the component clones its whole GameObject. The clone is renamed to ObjectName so
	/// that the name lookups in GetTopPartName match it without Unity's "(Clone)" suffix.
	/// Initialize runs before SetVariant, and the object is activated because ReturnBladeObj leaves
	/// returned objects inactive.
	/// </summary>
	public GameObject GetBladeTopObj(BladePartId id)
	{
		GameObject partObject = GameObject.Instantiate(GetBladeTop(id)).gameObject;
		partObject.name = id.ObjectName;
		BladePart part = partObject.GetComponent<BladePart>();
		part.Initialize();
		part.SetVariant(id.VariantId);
		partObject.transform.parent = mBladeManagerRootObj.transform;
		partObject.SetActive(true);
		return partObject;
	}
	
	public int GetNumBladeMiddles()
	{
		return mMiddleDefs.Length;
	}
	
	/// <summary>
	/// Uses the same backward, unlock-aware cycling as GetPrevTop over the disks. If nothing
	/// matches or nothing is unlocked, the given id comes back unchanged.
	/// </summary>
	public BladePartId GetPrevMiddle(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mMiddleDefs.Length; i++)
		{
			if(mMiddleDefs[i].ObjectName == id.ObjectName)
			{
				int index = i-1;
				if(index < 0)
				{
					index = mMiddleDefs.Length-1;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mMiddleDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mMiddleDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mMiddleDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mMiddleDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index--;
					if(index < 0)
					{
						index = mMiddleDefs.Length-1;
					}
				}
			}
		}
		
		return id;
	}
	
	/// <summary>
	/// Uses the same forward, unlock-aware cycling as GetNextTop over the disks, and returns the
	/// given id when nothing is found.
	/// </summary>
	public BladePartId  GetNextMiddle(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mMiddleDefs.Length; i++)
		{
			if(mMiddleDefs[i].ObjectName == id.ObjectName)
			{
				int index = i+1;
				if(index >= mMiddleDefs.Length)
				{
					index = 0;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mMiddleDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mMiddleDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mMiddleDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mMiddleDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index++;
					if(index >= mMiddleDefs.Length)
					{
						index = 0;
					}
				}
			}
		}
		return id;
	}
	
	/// <summary>
	/// An unmatched name falls back to the first disk's prefab.
	/// </summary>
	public BladeDisk GetBladeMiddle(BladePartId id)
	{
		for(int i=0; i<mMiddleDefs.Length; i++)
		{
			if(mMiddleDefs[i].ObjectName == id.ObjectName)
			{
				return (BladeDisk)mMiddleDefs[i].Part;
			}
		}
		
		return (BladeDisk)mMiddleDefs[0].Part;
	}
	
	/// <summary>
	/// Builds the disk the same way GetBladeTopObj builds a top: rename, Initialize, apply the
	/// variant, parent under the root, activate.
	/// </summary>
	public GameObject GetBladeMiddleObj(BladePartId id)
	{
		GameObject partObject = GameObject.Instantiate(GetBladeMiddle(id)).gameObject;
		partObject.name = id.ObjectName;
		BladePart part = partObject.GetComponent<BladePart>();
		part.Initialize();
		part.SetVariant(id.VariantId);
		partObject.transform.parent = mBladeManagerRootObj.transform;
		partObject.SetActive(true);
		return partObject;
	}
	
	public int GetNumBladeBottoms()
	{
		return mBottomDefs.Length;
	}
	
	/// <summary>
	/// Uses backward, unlock-aware cycling over the drivers, and returns the given id when nothing
	/// is found.
	/// </summary>
	public BladePartId GetPrevBottom(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mBottomDefs.Length; i++)
		{
			if(mBottomDefs[i].ObjectName == id.ObjectName)
			{
				int index = i-1;
				if(index < 0)
				{
					index = mBottomDefs.Length-1;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mBottomDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mBottomDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mBottomDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mBottomDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index--;
					if(index < 0)
					{
						index = mBottomDefs.Length-1;
					}
				}
			}
		}
		
		return id;
	}
	
	/// <summary>
	/// Uses forward, unlock-aware cycling over the drivers, and returns the given id when nothing
	/// is found.
	/// </summary>
	public BladePartId  GetNextBottom(BladePartId id, bool allBlades)
	{
		for(int i=0; i<mBottomDefs.Length; i++)
		{
			if(mBottomDefs[i].ObjectName == id.ObjectName)
			{
				int index = i+1;
				if(index >= mBottomDefs.Length)
				{
					index = 0;
				}
				
				while(index != i)
				{
					if(allBlades == true)
					{
						return mBottomDefs[index].GetPartIdWithVariantIndex(0);
					}

					int numVariants = mBottomDefs[index].NumVariants;
					for(int v=0; v<numVariants; v++)
					{
						if(PlayerSaveDataManager.Instance.IsPartUnlocked(mBottomDefs[index].GetPartIdWithVariantIndex(v)) == true)
						{
							return mBottomDefs[index].GetPartIdWithVariantIndex(v);
						}
					}
					
					index++;
					if(index >= mBottomDefs.Length)
					{
						index = 0;
					}
				}
			}
		}
		
		return id;
	}
	
	/// <summary>
	/// An unmatched name falls back to the first driver's prefab.
	/// </summary>
	public BladeDriver GetBladeBottom(BladePartId id)
	{
		for(int i=0; i<mBottomDefs.Length; i++)
		{
			if(mBottomDefs[i].ObjectName == id.ObjectName)
			{
				return (BladeDriver)mBottomDefs[i].Part;
			}
		}
		
		return (BladeDriver)mBottomDefs[0].Part;
	}
	
	/// <summary>
	/// Builds the driver the same way GetBladeTopObj builds a top.
	/// </summary>
	public GameObject GetBladeBottomObj(BladePartId id)
	{
		GameObject partObject = GameObject.Instantiate(GetBladeBottom(id)).gameObject;
		partObject.name = id.ObjectName;
		BladePart part = partObject.GetComponent<BladePart>();
		part.Initialize();
		part.SetVariant(id.VariantId);
		partObject.transform.parent = mBladeManagerRootObj.transform;
		partObject.SetActive(true);
		return partObject;
	}

	/// <summary>
	/// The object is parked under the root and deactivated rather than destroyed.
	/// </summary>
	public void ReturnBladeObj(GameObject bladeObj)
	{
		bladeObj.transform.parent = mBladeManagerRootObj.transform;
		bladeObj.SetActive(false);
	}
	
	/// <summary>
	/// Unity's integer Random.Range excludes its maximum, so each index falls between 0 and Length
	/// - 1. It always picks variant 0, whatever has been unlocked.
	/// </summary>
	public void GetRandomParts(ref BladePartId top, ref BladePartId middle, ref BladePartId bottom)
	{
		top = mTopDefs[Random.Range(0, mTopDefs.Length)].GetPartIdWithVariantIndex(0);
		middle = mMiddleDefs[Random.Range(0, mMiddleDefs.Length)].GetPartIdWithVariantIndex(0);
		bottom = mBottomDefs[Random.Range(0, mBottomDefs.Length)].GetPartIdWithVariantIndex(0);
	}
	
	/// <summary>
	/// Uses the same random picks as GetRandomParts, and gives all three parts the same level. For
	/// example, level 3 gives BladeDescription(top, middle, bottom, 3, 3, 3).
	/// </summary>
	public BladeDescription GetRandomBlade(int level)
	{
		BladePartId top = mTopDefs[Random.Range(0, mTopDefs.Length)].GetPartIdWithVariantIndex(0);
		BladePartId middle = mMiddleDefs[Random.Range(0, mMiddleDefs.Length)].GetPartIdWithVariantIndex(0);
		BladePartId bottom = mBottomDefs[Random.Range(0, mBottomDefs.Length)].GetPartIdWithVariantIndex(0);
		
		return new BladeDescription(top, middle, bottom, 
									level, level, level);
	}
	
	/// <summary>
	/// Only enabled configurations are searched, so a disabled or unknown id returns null.
	/// </summary>
	public BladeConfiguration GetBladeConfiguration(int id)
	{
		for(int i=0; i<mConfigurations.Length; i++)
		{
			if(mConfigurations[i].Id == id)
			{
				return mConfigurations[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the middle from the first configuration whose top id equals this top's, or null if
	/// there is none. If that middle's name is not in the table, GetBladeMiddle falls back to the
	/// first disk.
	/// </summary>
	public BladeDisk GetMiddleThatGoesWithTopConfiguration(BladeLayer top)
	{
		BladePartId partId = top.GetBladePartId();
		for(int i=0; i<mConfigurations.Length; i++)
		{
			if(mConfigurations[i].GetTopPartId() == partId)
			{
				return GetBladeMiddle(mConfigurations[i].GetMiddlePartId());
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Follows the same first-match rule for the bottom part, with GetBladeBottom's fallback to the
	/// first driver.
	/// </summary>
	public BladeDriver GetBottomThatGoesWithTopConfiguration(BladeLayer top)
	{
		BladePartId partId = top.GetBladePartId();
		for(int i=0; i<mConfigurations.Length; i++)
		{
			if(mConfigurations[i].GetTopPartId() == partId)
			{
				return GetBladeBottom(mConfigurations[i].GetBottomPartId());
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The clone's parts are initialized again, and each takes the variant of the source part at
	/// the same position in GetComponentsInChildren order. This pairing only happens when both
	/// lists are non-empty and the same length; otherwise the clone is returned with its parts left
	/// as cloned.
	/// </summary>
	public GameObject CopyBlade(GameObject blade)
	{
		GameObject newBlade = GameObject.Instantiate(blade);

		BladePart[] parts = newBlade.GetComponentsInChildren<BladePart>();
		BladePart[] oldParts = blade.GetComponentsInChildren<BladePart>();
		if(parts != null && parts.Length > 0 && oldParts != null && oldParts.Length == parts.Length)
		{
			for(int i=0; i<parts.Length; i++)
			{
				parts[i].Initialize();
				parts[i].SetVariant(oldParts[i].GetCurrentVariant());
			}
		}

		return newBlade;
	}
	
	/// <summary>
	/// Matches against ObjectName, which is why the objects from GetBladeTopObj carry that name. A
	/// name that is not found yields a marker string rather than null.
	/// </summary>
	public string GetTopPartName(string gameObjectName)
	{
		for(int i=0; i<mTopDefs.Length; i++)
		{
			if(mTopDefs[i].ObjectName == gameObjectName)
			{
				return mTopDefs[i].Part.PartName;
			}
		}
		
		return "InvalidPartName: "+gameObjectName;
	}
	
	/// <summary>
	/// Uses the same lookup over the disks, with the same marker string on a miss.
	/// </summary>
	public string GetMiddlePartName(string gameObjectName)
	{
		for(int i=0; i<mMiddleDefs.Length; i++)
		{
			if(mMiddleDefs[i].ObjectName == gameObjectName)
			{
				return mMiddleDefs[i].Part.PartName;
			}
		}
		
		return "InvalidPartName: "+gameObjectName;
	}
	
	
	/// <summary>
	/// Uses the same lookup over the drivers, with the same marker string on a miss.
	/// </summary>
	public string GetBottomPartName(string gameObjectName)
	{
		for(int i=0; i<mBottomDefs.Length; i++)
		{
			if(mBottomDefs[i].ObjectName == gameObjectName)
			{
				return mBottomDefs[i].Part.PartName;
			}
		}
		
		return "InvalidPartName: "+gameObjectName;
	}
#endregion
	
#region ********* Event Handlers ***************

	/// <summary>
	/// Blade id 0 goes to the server's slots and id 1 to the client's. On a client, id 0 fills the
	/// remote slot and id 1 fills the local slot. Elsewhere it is the other way round.
	/// </summary>
	private void HandleCreateBladeMessage(NetworkMessageBase message)
	{
		CreateBladeMessage cbm = (CreateBladeMessage) message;
		
        bool isLocal = true;
        // isLocal is false only for the other side's networked blade. In single player, blade 1
        // still fills the remote slot but is created with isLocal true.
        if((cbm.mBladeId == 0 && NetworkConnectionManager.Instance.IsClient()) ||
            (cbm.mBladeId == 1 && NetworkConnectionManager.Instance.IsMultiplayer() && NetworkConnectionManager.Instance.IsServer()))
        {
            isLocal = false;
        }
    
        BeyBlade blade = Instance.CreateBeyBlade(cbm.mBladeId,
                                                 isLocal,
                                                 new BladeDescription(cbm.mTopId, 
                                                                      cbm.mMiddleId, 
                                                                      cbm.mBottomId, 
                                                                      cbm.mTopLevel, 
                                                                      cbm.mMiddleLevel, 
                                                                      cbm.mBottomLevel));
        
		
		if(NetworkConnectionManager.Instance.IsClient() == true)
		{
			if(cbm.mBladeId == 0)
			{
				Instance.SetRemoteBlade(blade);
			}
			else
			{
				Instance.SetLocalBlade(blade);
			}
		}
		else
		{
			if(cbm.mBladeId == 0)
			{
				Instance.SetLocalBlade(blade);
			}
			else
			{
				Instance.SetRemoteBlade(blade);
			}
		}
        
		// The battle intro starts once both slots are filled, and only on the non-client side. In
		// multiplayer it is sent as a STATE_CHANGE message with the current arena id; in single
		// player the state is switched directly. A client waits for that message.
		if(Instance.GetLocalBlade() != null && Instance.GetRemoteBlade() != null)
		{
			if(NetworkConnectionManager.Instance.IsClient() == false)
			{
                if(NetworkConnectionManager.Instance.IsMultiplayer() == true)
                {
                    NetworkMessageManager.Instance.SendMessage(NetworkMessageBase.MessageTypes.STATE_CHANGE, new StateChangeMessage(BaseState.StateType.BATTLEINTRO, ArenaManager.Instance.GetCurrentArenaId()),
                                                               true, 0);
                }
                else
                {
                    GameStateManager.Instance.SwitchToState(BaseState.StateType.BATTLEINTRO);
                }
			}
		}
		
	}
	
	/// <summary>
	/// Orders blades by their dominant prefab total. Attack-led blades come first, then
	/// stamina-led, then defense-led, and then any without a strict maximum, each group in input
	/// order. For example, attack 5, defense 5 and stamina 3 has no strict maximum, so that blade
	/// goes last. Each entry must be non-null, because the totals loop reads its parts.
	/// </summary>
	public List<BladeDescription> SortBladesAccordingToType(List<BladeDescription> descs)
	{
		List<BladeDescription> retVal = new List<BladeDescription>();
		// The groups are taken out of a copy, so the caller's list is left as it was.
		descs = new List<BladeDescription>(descs);
		
		int[] attack = new int[descs.Count];
		int[] defense = new int[descs.Count];
		int[] stamina = new int[descs.Count];
		
		for(int i=0; i<descs.Count; i++)
		{
			BladeLayer top = Instance.GetBladeTop(descs[i].Top);
			BladeDisk disk = Instance.GetBladeMiddle(descs[i].Middle);
			BladeDriver driver = Instance.GetBladeBottom(descs[i].Bottom);
			
			attack[i] = top.Attack + disk.Attack + driver.Attack;
			defense[i] = top.Defense + disk.Defense + driver.Defense;
			stamina[i] = top.Stamina + disk.Stamina + driver.Stamina;
		}
		
		for(int i=0; i<descs.Count; i++)
		{
			if(descs[i] != null && 
			   attack[i] > defense[i] && 
			   attack[i] > stamina[i])
			{
				retVal.Add(descs[i]);
				// The entry is set to null in the copy so that the later passes skip it. This
				// gives each blade exactly one place in the result.
				descs[i] = null;
			}
		}

		for(int i=0; i<descs.Count; i++)
		{
			if(descs[i] != null && 
			   stamina[i] > attack[i] && 
			   stamina[i] > defense[i])
			{
				retVal.Add(descs[i]);
				descs[i] = null;
			}
		}
		 
		for(int i=0; i<descs.Count; i++)
		{
			if(descs[i] != null && 
			   defense[i] > attack[i] && 
			   defense[i] > stamina[i])
			{
				retVal.Add(descs[i]);
				descs[i] = null;
			}
		}
		
		for(int i=0; i<descs.Count; i++)
		{
			if(descs[i] != null)
			{
				retVal.Add(descs[i]);
				descs[i] = null;
			}
		}
		
		return retVal;
	}
#endregion
	
#region ********* Constructor ***************

	public BladeManager() {}
#endregion
	/// <summary>
	/// Part objects are parented under this root both when they are handed out and when they are
	/// returned.
	/// </summary>
	private GameObject mBladeManagerRootObj;
	private GameObject mBeyBladeHolder;
	
	/// <summary>
	/// These are the two blade slots that the per-frame methods, GetOtherBlade and GetBladeById
	/// read. ClearBlades empties them.
	/// </summary>
	private BeyBlade mLocalBlade;
	private BeyBlade mRemoteBlade;

	/// <summary>
	/// Holds only the configurations that were enabled at load time.
	/// </summary>
	private BladeConfiguration[] mConfigurations;

	/// <summary>
	/// These are indexed in Resources load order, and that index order is the order the Prev/Next
	/// cycling follows.
	/// </summary>
	private BladePartDef[]        mTopDefs;
	private BladePartDef[]        mMiddleDefs;
	private BladePartDef[]        mBottomDefs;
	
	private GameObject[] mTopObjs;
	private GameObject[] mMiddleObjs;
	private GameObject[] mBottomObjs;
}
