/*
 * Shows a cross-promotion either as a full image panel or as a small icon, and opens mAppUrl when
 * the icon is clicked. In image mode, Start fetches a JSON config from configUrl plus appName and
 * caches the raw text in PlayerPrefs. LoadLocalConfig then reads pic_url and app_url from that
 * cache, and GetImage shows the picture from disk or from the network. In icon mode both URLs
 * arrive through onLoadIconConfig, and GetIcon fills the PromoteIconPanel found by Start or
 * setupGameOverPanel. Downloads are saved as PNG under persistentDataPath, which GetImage reuses
 * instead of downloading again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;
using LitJson;

public class PromoteEngine : MonoBehaviour, Engine
{
    public string appName = "PlatBoy";
    public string configUrl = "https://promote-server.example/promote/game/";

    private Texture2D newTexture;
    public Image mPicImage;
    public GameObject mImagePanel;
    private PromoteIconPanel mIconPanel;

    public enum PromoteMode
    {
        MODE_ICON,
        MODE_IMAGE
    }

    /// <summary>
    /// Read in Start to pick the flow: MODE_IMAGE fetches the network config, while MODE_ICON only
    /// finds and hides the icon panel and waits for onLoadIconConfig.
    /// </summary>
    public PromoteMode mMode;

    /// <summary>
    /// PlayerPrefs key holding the last successfully downloaded config JSON; LoadLocalConfig parses
    /// whatever is stored here.
    /// </summary>
    static String KEY_LOCAL_CONF = "key_local_conf";

    private string mPicUrl = string.Empty;

    private string mAppUrl = string.Empty;

    private string mIconUrl = string.Empty;

    /// <summary>
    /// Set in Start so PromoteIconPanel.onIconClick can reach the engine; it is null until an
    /// instance has started, and a later-started instance replaces it.
    /// </summary>
    public static PromoteEngine sInstance;
    

    // Use this for initialization
    void Start()
    {
        sInstance = this;
        if (mMode == PromoteMode.MODE_IMAGE)
        {
            StartCoroutine(LoadNetworkConfig());
        }
        else if (mMode == PromoteMode.MODE_ICON)
        {
            mIconPanel = FindObjectOfType<PromoteIconPanel>();
            if (mIconPanel)
            {
                mIconPanel.hide();
            }
        }
    }

    void LoadLocalConfig()
    {
        String pref = PlayerPrefs.GetString(KEY_LOCAL_CONF);
        // PlayerPrefs returns an empty string for a missing key, so an empty value means no config
        // was ever cached and nothing is shown.
        if (pref != null && !string.Empty.Equals(pref))
        {
            JsonData jsondata = JsonMapper.ToObject(pref);
            Debug.Log("name=" + jsondata["name"] + " pic_url=" + jsondata["pic_url"] + " app_url=" +
                      jsondata["app_url"]);
            // Both casts expect the fields to be JSON strings; the mAppUrl set here is what
            // openAppStoreUrl opens later.
            mPicUrl = (string) jsondata["pic_url"];
            mAppUrl = (string) jsondata["app_url"];
            if (mMode == PromoteMode.MODE_IMAGE)
            {
                StartCoroutine(GetImage());
            }
            else if (mMode == PromoteMode.MODE_ICON)
            {
                StartCoroutine(GetIcon());
            }
        }
        else
        {
            Debug.Log("local cofing is null");
        }
    }

    IEnumerator LoadNetworkConfig()
    {
        // appName is appended as is, so the trailing slash in configUrl is what separates the two
        // path parts.
        string url = configUrl + appName;

        WWW w = new WWW(url);
        while (!w.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // A failed request leaves the old cached JSON in place, so the next step still shows the
        // last known promotion, or nothing on a first run.
        if (w.error != null)
        {
            Debug.LogError(w.error);
        }
        else
        {
            PlayerPrefs.SetString(KEY_LOCAL_CONF, w.text);
        }
        // Runs after both success and failure; the config is always read back from PlayerPrefs
        // rather than taken from the response.
        LoadLocalConfig();
    }

    /// <summary>
    /// Entry point for icon mode; a null or empty icon_url makes GetIcon end at once and leaves the
    /// panel as it was.
    /// </summary>
    public void onLoadIconConfig(string icon_url, string store_url)
    {
        Debug.Log("onLoadIconConfig url:" + icon_url);
        mIconUrl = icon_url;
        mAppUrl = store_url;
        StartCoroutine(GetIcon());
    }

    IEnumerator GetIcon()
    {
        if (string.IsNullOrEmpty(mIconUrl))
        {
            yield break;
        }

        WWW w = new WWW(mIconUrl);
        yield return w;

        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.Log("get icon error:" + w.error);
            if (mIconPanel != null)
            {
                mIconPanel.hide();
            }
        }
        else
        {
            newTexture = w.texture;
            // Encoded before display so the cache file is a PNG whatever format the server sent.
            byte[] pngData = newTexture.EncodeToPNG();

            if (mIconPanel != null)
            {
                mIconPanel.show();
                Image iconImg = mIconPanel.gameObject.GetComponentInChildren<Image>();
                if (iconImg)
                {
                    // The sprite covers the whole texture with a centred pivot; for example, a
                    // 128x128 download gives Rect(0,0,128,128) and pivot (0.5,0.5).
                    iconImg.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height),
                        new Vector2(0.5f, 0.5f));
                }
                else
                {
                    Debug.LogError("can't find iconImg");
                }

                // The icon is already on screen here, so a failure while saving only logs.
                try
                {
                    // The file name comes from GetFileName, so the same icon URL maps to the same
                    // file and a new download overwrites it.
                    if (!Directory.Exists(GetFilePath()))
                    {
                        Directory.CreateDirectory(GetFilePath());
                    }

                    string savePath = GetFilePath() + GetFileName(mIconUrl);
                    File.WriteAllBytes(savePath, pngData);
                    Debug.Log("savePath:" + savePath);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            else
            {
                Debug.Log("GetIcon icon panel is null");
            }

        }
    }

    IEnumerator loadLocalIcon()
    {
        string iconPath = "file://" + GetFilePath() + GetFileName(mIconUrl);
        Debug.Log("loadLocalImage:" + iconPath);

        WWW w = new WWW(iconPath);

        yield return w;

        if (w.isDone)
        {
            newTexture = w.texture;
            if (mIconPanel != null && newTexture != null)
            {
                mIconPanel.show();

                Image iconImg = mIconPanel.gameObject.GetComponentInChildren<Image>();
                if (iconImg)
                {
                    iconImg.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height),
                        new Vector2(0.5f, 0.5f));
                    Umeng.Analytics.Event("PromoteIconShow");
                }
                else
                {
                    Debug.LogError("can't find iconImg");
                }
            }
            else
            {
                if (mIconPanel == null)
                {
                    Debug.Log("loadLocalIcon icon panel is null");
                }
                if (newTexture == null)
                {
                    Debug.Log("loadLocalIcon newTexture is null");
                    if (mIconPanel != null)
                    {
                        mIconPanel.hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A file already saved for mPicUrl is loaded from disk; otherwise the picture is downloaded,
    /// shown, recorded as a PromoteShow event and saved.
    /// </summary>
    IEnumerator GetImage()
    {
        if (string.IsNullOrEmpty(mPicUrl))
        {
            yield break;
        }

        // The same path is used for saving below, so a picture downloaded once is read locally on
        // later runs until pic_url changes.
        String imgPath = GetFilePath() + GetFileName(mPicUrl);
        if (File.Exists(imgPath))
        {
            StartCoroutine(loadLocalImage());
            yield return -1;
        }
        else
        {
            WWW w = new WWW(mPicUrl);
            yield return w;

            // A download error ends quietly: mImagePanel keeps its state and nothing is cached.
            if (!string.IsNullOrEmpty(w.error))
            {
                yield break;
            }

            newTexture = w.texture;
            byte[] pngData = newTexture.EncodeToPNG();
            //这个texture其实就是一个2D的贴图，这过所有的setting设置都已经完成了。这里得到texture就可以赋值给贴图。
            mPicImage.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height),
                new Vector2(0.5f, 0.5f));

            // The panel is activated only after the new sprite is assigned, so it does not appear
            // with an old or empty picture.
            mImagePanel.SetActive(true);
            
            Umeng.Analytics.Event("PromoteShow");

            try
            {
                if (!Directory.Exists(GetFilePath()))
                {
                    Directory.CreateDirectory(GetFilePath());
                }

                string savePath = GetFilePath() + GetFileName(mPicUrl);
                File.WriteAllBytes(savePath, pngData);
                Debug.Log("savePath:" + savePath);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    IEnumerator loadLocalImage()
    {
        string imgPath = "file://" + GetFilePath() + GetFileName(mPicUrl);
        Debug.Log("loadLocalImage:" + imgPath);

        WWW w = new WWW(imgPath);

        yield return w;

        if (w.isDone)
        {
            newTexture = w.texture;
            mPicImage.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height),
                new Vector2(0.5f, 0.5f));

            mImagePanel.SetActive(true);
            Umeng.Analytics.Event("PromoteShow");

            Debug.Log("load local");
        }
        
    }

    private string GetFilePath()
    {
        return Application.persistentDataPath + "/";
    }

    /// <summary>
    /// The name is the URL string's hash in decimal with no extension; for example, a hash of
    /// -1234567 gives the file name -1234567.
    /// </summary>
    private string GetFileName(string url)
    {
        return url.GetHashCode() + string.Empty;
    }

    public void hidePromotePanel()
    {
        mImagePanel.SetActive(false);
        Umeng.Analytics.Event("PromoteClose");
    }

    public void hideIconPanel()
    {
        if (mIconPanel)
        {
            mIconPanel.hide();
        }
    }

    /// <summary>
    /// Does nothing until a config or onLoadIconConfig has set mAppUrl, and the PromoteOpen event
    /// is recorded only when a URL is opened.
    /// </summary>
    public void openAppStoreUrl()
    {
        if (!string.IsNullOrEmpty(mAppUrl))
        {
            Application.OpenURL(mAppUrl);
            Umeng.Analytics.Event("PromoteOpen");
        }
    }

    private Canvas canvas;
    private GameObject mPanel;

    /// <summary>
    /// Builds UI to host the promotion icon: an EventSystem, an overlay canvas and the panel
    /// prefabs, then looks up mIconPanel again. The null checks on canvas and mPanel keep repeated
    /// calls from creating duplicates.
    /// </summary>
    public void setupGameOverPanel()
    {
        // Without an EventSystem and an input module, UI clicks such as the icon's onIconClick
        // would not be delivered.
        if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
        {
            GameObject eventSys = new GameObject("EventSystem",
                typeof(UnityEngine.EventSystems.EventSystem));
            eventSys.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
        }

        if (canvas == null)
        {
            GameObject canvasObj = new GameObject("Canvas");
            canvas = canvasObj.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            //可以将画布的大小，是否可以被调节等等信息储存在CanvasScaler 脚本中
            CanvasScaler scaler = canvasObj.AddComponent<UnityEngine.UI.CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            //设置画布可以跟踪鼠标点击UI元素，监听界面上一切UI元素的触发事件
            canvasObj.AddComponent<GraphicRaycaster>();
        }

        if (mPanel == null)
        {
            var panelPrefab = Resources.Load("FEngine/Prefabs/UI/FPanel");
            mPanel = (GameObject) GameObject.Instantiate(panelPrefab);
            mPanel.transform.parent = canvas.transform;
            RectTransform rt = mPanel.GetComponent<RectTransform>();
            // The zero offsets set next make the panel's edges match its anchors, so this
            // anchoredPosition does not decide the final layout.
            rt.anchoredPosition = new Vector2(-rt.sizeDelta[0] / 2, rt.sizeDelta[1] / 2);
            rt.offsetMin = new Vector2(0, 0);
            rt.offsetMax = new Vector2(0, 0);

            var widgetPrefab = Resources.Load("FEngine/Prefabs/UI/PromoteIconRightBottom");
            GameObject iconObj = (GameObject) GameObject.Instantiate(widgetPrefab);
            iconObj.transform.parent = mPanel.transform;
            rt = iconObj.GetComponent<RectTransform>();
            // Shifts the icon by half its size; for example, sizeDelta 120x90 gives (-60, 45),
            // which puts it just inside the bottom-right corner when anchored there with a centred
            // pivot.
            rt.anchoredPosition = new Vector2(-rt.sizeDelta[0] / 2, rt.sizeDelta[1] / 2);
        }

        // Looked up again because Start may have run before this prefab existed and found no
        // panel.
        mIconPanel = FindObjectOfType<PromoteIconPanel>();
    }

    public string getTag()
    {
        return "PromoteEngine";
    }
}
