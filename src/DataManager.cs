/*
 * Sends JSON POST requests to the game web service through Unity's WWW coroutines. BuildCall
 * serialises a request object with JsonUtility, encodes it as UTF-8 and posts it to BaseURL plus a
 * path, with headers from BuildHeaders. TryRegisterUser posts a packed username number.
 * CreateConfiguration posts a blade's parts and variants and reports the new id through a
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using System.Collections.Generic;

public class DataManager
{
    public static string BaseURL = "https://game-api.example/";

    static string userToken;

    [Serializable]
    class CreateUserRequest
    {
        public int game_username;
    }

    [Serializable]
    class CreateUserResponse
    {
        public string game_username;
        public int game_username_suffix;
        public string token;
    }

    [Serializable]
    class BladeInfo
    {
        public string lid;
        public string disc;
        public string driver;
        public int lid_variant;
        public int disc_variant;
        public int driver_variant;
        public int level;
        public int play_style;
        public int play_type;
    }

    [Serializable]
    class ConfigurationRequest : BladeInfo
    {

    }

    [Serializable]
    class ConfigurationResponse : BladeInfo
    {
        public int id;
        public string game_username;
        public string game_username_suffix;
    }

    /// <summary>
    /// The JSON content type is always set. With useToken, the saved user token follows "Token " in
    /// an Authorization header, or an empty token when none is saved.
    /// </summary>
    static Dictionary<string, string> BuildHeaders(bool useToken)
    {
        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        if (useToken)
        {
            headers["Authorization"] = "Token " + (PlayerSaveDataManager.Instance.UserToken ?? string.Empty);
        }

        return headers;
    }

    static WWW BuildCall(string url, object data, bool useToken = false)
    {
        var json = JsonUtility.ToJson(data);
        var bytes = Encoding.UTF8.GetBytes(json);

        return new WWW(BaseURL + url, bytes, BuildHeaders(useToken));
    }

    public static IEnumerator TryRegisterUser()
    {
        int tumbler1 = PlayerSaveDataManager.Instance.NameTumbler1;
        int tumbler2 = PlayerSaveDataManager.Instance.NameTumbler2;

        // Packs both tumblers into one int, with tumbler2 in the upper 16 bits. Example: tumbler1
        // 3 and tumbler2 5 give 5 << 16 | 3 = 327683.
        var request = new CreateUserRequest { game_username = tumbler1 | (tumbler2 << 16) };

        var www = BuildCall("api/users/", request);

        yield return www;
    }

    /// <summary>
    /// Gives onCreated the id the server made for the configuration, or -1 when the request failed.
    /// </summary>
    public static IEnumerator CreateConfiguration(BladeDescription description, Action<int> onCreated)
    {
        // The level comes from the top part only; play_style and play_type are not set and
        // serialise as 0.
        var request = new ConfigurationRequest
        {
            lid = BladeManager.Instance.GetBladeTop(description.Top).PartName,
            disc = BladeManager.Instance.GetBladeMiddle(description.Middle).PartName,
            driver = BladeManager.Instance.GetBladeBottom(description.Bottom).PartName,

            lid_variant = description.Top.VariantId,
            disc_variant = description.Middle.VariantId,
            driver_variant = description.Bottom.VariantId,

            level = description.TopLevel,
        };

        var www = BuildCall("api/configurations/", request, useToken: true);

        // Must run as a coroutine; the yield waits until the request finishes.
        yield return www;

        // Any error text counts as failure: the callback gets -1 and the coroutine stops without
        // parsing.
        if (!string.IsNullOrEmpty(www.error))
        {
            onCreated(-1);
            yield break;
        }

        var response = JsonUtility.FromJson<ConfigurationResponse>(www.text);
        onCreated(response.id);
    }
}
