/*
 * Shows and hides the icon by scale instead of SetActive, so the object stays active and
 * FindObjectOfType can still find it; a click goes to PromoteEngine.sInstance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PromoteIconPanel : MonoBehaviour
{
    public void show()
    {
        gameObject.transform.localScale = new Vector3(1, 1, 1);
    }

    public void hide()
    {
        gameObject.transform.localScale = new Vector3(0, 0, 0);
    }

    public void onIconClick()
    {
        if (PromoteEngine.sInstance)
        {
            PromoteEngine.sInstance.openAppStoreUrl();
        }
    }
}
