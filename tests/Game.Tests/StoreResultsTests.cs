using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The store purchase (J10). The dialog's prefab is built here
/// in code from the widgets and the fields the prefab would set.
/// </summary>
public class StoreResultsTests
{
    /// <summary>
    /// The scene's tuning values and the managers the store and the results use, started as Main
    /// does, on a fresh save folder.
    /// </summary>
    static void StartGame()
    {
        PlayerLoop.Reset();
        new GameObject("GameTuningValues").AddComponent<GameTuningValues>();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "StoreResultsTests-" + Guid.NewGuid().ToString("N"));
        PlatformCore.InitializeCore();
        ArenaManager.Instance.Initialize();
        BladeManager.Instance.Initialize();
        LoadSave();
    }

    static void LoadSave()
    {
        PlayerSaveDataManager.Instance.Initialize();
        PlayerSaveDataManager.Instance.LoadPlayerData();
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static Text Txt(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<Text>();
    }

    /// <summary>
    /// Adds T and sets its fields, given as name, value pairs, as a prefab would.
    /// </summary>
    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            for (Type t = typeof(T); field == null; t = t.BaseType)
                field = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    [Fact]
    public void BuyingThroughTheConfirmationPaysUnlocksAndSaves()
    {
        StartGame();
        PlayerSaveDataManager save = PlayerSaveDataManager.Instance;

        // The store holds one locked arena, on sale since now, so entering keeps this list.
        ArenaDesc arena = ArenaManager.Instance.GetArenaDescs().First(a => !save.IsArenaUnlocked(a.Id));
        PlayerSaveDataManager.StoreList list = save.GetStoreItemList();
        list.ClearList();
        list.AddItem(new PlayerSaveDataManager.StoreList.StoreItem("ARENA", BladeManager.BladePartType.ARENA, arena.Id, 200000));
        list.TimeSaleStart = DateTime.Now;
        save.ModifyPoints(250000);

        GameObject root = Obj("StoreDialog");

        GameObject tile = Obj("Product", root);
        Add<StoreProductController>(tile, "nameText", Txt("Name", tile), "priceText", Txt("Price", tile),
            "partContainer", Obj("Part", tile), "arenaImage", Obj("Thumb", tile).AddComponent<Image>(),
            "button", tile.AddComponent<Button>(), "soldOverlay", Obj("Sold", tile));
        tile.SetActive(false);

        GameObject overlay = Obj("Confirmation", root);
        GameObject bladeDisplay = Obj("BladeDisplay", overlay, false);
        GameObject arenaDisplay = Obj("ArenaDisplay", overlay, false);
        GameObject confirm = Obj("Confirm", overlay);
        StoreConfirmation confirmation = Add<StoreConfirmation>(overlay,
            "bladeDisplay", Add<StoreBladeOverlayDisplay>(bladeDisplay, "productContainer", Obj("Blade", bladeDisplay)),
            "arenaDisplay", Add<StoreArenaOverlayDisplay>(arenaDisplay, "productContainer", Obj("Arena", arenaDisplay),
                "arenaImage", Obj("Image", arenaDisplay).AddComponent<Image>(), "arenaNameText", Txt("Name", arenaDisplay),
                "arenaDescriptionText", Txt("Description", arenaDisplay), "glowContainer", Obj("Glow", arenaDisplay)),
            "priceText", Txt("Price", overlay), "confirmButton", confirm);
        confirm.AddComponent<Button>().onClick.AddListener(confirmation.Purchase);

        GameObject timer = Obj("Timer", root);
        GameObject countdown = Obj("Countdown", timer);
        GameObject coins = Obj("Coins", root);
        GameObject amount = Obj("Amount", coins);
        amount.AddComponent<AnimateScale>();
        amount.AddComponent<AnimateAlpha>();
        GameObject products = Obj("Products", root);

        StoreDialog dialog = Add<StoreDialog>(root, "confirmationOverlay", confirmation, "productPanelPrefab", tile,
            "productContainer", products,
            "timer", Add<StoreTimerController>(timer, "soldOutLabel", Obj("SoldOut", timer),
                "timer", Add<TimerDisplay>(countdown, "hoursText", Txt("H", countdown), "minutesText", Txt("M", countdown), "secondsText", Txt("S", countdown))),
            "currencyPanel", Add<CurrencyPanel>(coins, "icon", Obj("Icon", coins), "currency", amount, "currencyText", Txt("Text", amount)),
            "soldOutText", Obj("SoldOutText", root));

        dialog.Enter();

        // The tile's button calls the tile, as the product prefab's does.
        StoreProductController product = products.GetComponentsInChildren<StoreProductController>().Single();
        product.GetComponent<Button>().onClick.AddListener(product.OnClick);
        product.name = "Product";
        PlayerLoop.Wait(0.5f);

        Assert.True(PlayerLoop.Tap("Product"));
        Assert.True(confirmation.IsOpen);
        Assert.True(PlayerLoop.Tap("Confirm"));

        Assert.Equal(50000, save.GetNumPoints());
        Assert.True(save.IsArenaUnlocked(arena.Id));
        Assert.False(product.GetComponent<Button>().interactable);

        // What the save file holds once the frame's save is written.
        PlatformCore.UpdateCore(Time.deltaTime);
        SaveLoadManager.Instance.Initialize();
        LoadSave();
        Assert.Equal(50000, PlayerSaveDataManager.Instance.GetNumPoints());
        Assert.True(PlayerSaveDataManager.Instance.IsArenaUnlocked(arena.Id));
    }
}
