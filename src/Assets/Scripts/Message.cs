/*
 * Shows and hides a modal dialog built from scene objects that are looked up by name on every
 * call. Opening the dialog turns on its panel, selection box and text, and hides the main mesh,
 * the ground and all "AddItem"-tagged meshes. Closing it turns the dialog off and shows those
 * meshes again, but only while the config panel sits at its hidden position. While an object named
 * "OpenScene" exists, both methods skip the mesh handling. YesButton and NoButton act on Config's
 * menu toggles and AddItemConfig's flags, then hide the Yes/No buttons and close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Message : MonoBehaviour
{
    /// <summary>
    /// Set false in Start and when a dialog opens. Set true when a dialog closes with the config
    /// panel hidden, and in Opening.GoSceneView.
    /// </summary>
    public bool showMesh;
    public static Message Instance { get; private set; }

    void Start()
    {
        // Instance is only assigned here, so until this Start has run, calls through
        // Message.Instance see null.
        Instance = this;
        showMesh = false;
    }

    // 別のスクリプトからダイアログメッセージについての関数を呼び出して
    // ダイアログメッセージを表示、非表示
    public void ShowDialogMessage(string message)
    {
        // ダイアログメッセージ表示
        GameObject.Find("MessagePanel").GetComponent<Image>().enabled = true;
        // GameObject.Find only returns active objects, so these objects must stay active;
        // visibility is switched through the components' enabled flags instead.
        GameObject.Find("SelectBox").GetComponent<Image>().enabled = true;
        GameObject.Find("DialogMessage").GetComponent<TMP_Text>().enabled = true;
        GameObject.Find("DialogMessage").GetComponent<TMP_Text>().text = message;

        // メッシュ表示を非表示
        Instance.showMesh = false;
        // オープニング設定シーン内の操作であれば?
        if (GameObject.Find("OpenScene") != null)
        {
            // On the opening screen the mesh renderers are left untouched.
            return;
        }

        // The ground and items are hidden only when the main mesh was visible; if it was already
        // hidden, nothing else is changed.
        if (MeshManager.Instance.meshRenderer.enabled)
        {
            MeshManager.Instance.meshRenderer.enabled = false;
            // With the ground toggle off, the ground renderer is left as it is.
            if (Config.Instance.groundToggle.isOn)
            {
                Ground.Instance.meshRenderer.enabled = false;
            }

            if (GameObject.FindGameObjectWithTag("AddItem") != null)
            {
                GameObject[] items = GameObject.FindGameObjectsWithTag("AddItem");
                foreach (GameObject item in items)
                {
                    // Every object tagged "AddItem" needs a MeshRenderer, otherwise GetComponent
                    // returns null here.
                    item.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Leaves the Yes/No and OK buttons as they are, so callers hide those separately first.
    /// </summary>
    public void CloseDialogMessage()
    {
        // ダイアログメッセージ非表示
        GameObject.Find("MessagePanel").GetComponent<Image>().enabled = false;
        GameObject.Find("SelectBox").GetComponent<Image>().enabled = false;
        GameObject.Find("DialogMessage").GetComponent<TMP_Text>().enabled = false;

        if (GameObject.Find("OpenScene") != null)
        {
            return;
        }

        // Unity's Vector3 == compares approximately, so the config panel must be at Config.hidden
        // within a tiny tolerance. While it is shown, closing a dialog keeps the scene meshes
        // hidden.
        if (Config.Instance.config.transform.localPosition == Config.Instance.hidden)
        {
            // メッシュ表示
            Instance.showMesh = true;
            // Unlike ShowDialogMessage, this re-enables the meshes without checking their previous
            // state.
            MeshManager.Instance.meshRenderer.enabled = true;
            if (Config.Instance.groundToggle.isOn)
            {
                Ground.Instance.meshRenderer.enabled = true;
            }

            if (GameObject.FindGameObjectWithTag("AddItem") != null)
            {
                GameObject[] items = GameObject.FindGameObjectsWithTag("AddItem");
                foreach (GameObject item in items)
                {
                    item.GetComponent<MeshRenderer>().enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Image, Button and label are switched together, so a button is visible and clickable at the
    /// same time.
    /// </summary>
    public void YesNoButtonDisplay()
    {
        GameObject.Find("Yes").GetComponent<Image>().enabled = true;
        GameObject.Find("Yes").GetComponent<Button>().enabled = true;
        GameObject.Find("Yes").GetComponentInChildren<TMP_Text>().enabled = true;
        GameObject.Find("No").GetComponent<Image>().enabled = true;
        GameObject.Find("No").GetComponent<Button>().enabled = true;
        GameObject.Find("No").GetComponentInChildren<TMP_Text>().enabled = true;
    }

    public void YesNoButtonHidden()
    {
        GameObject.Find("Yes").GetComponent<Image>().enabled = false;
        GameObject.Find("Yes").GetComponent<Button>().enabled = false;
        GameObject.Find("Yes").GetComponentInChildren<TMP_Text>().enabled = false;
        GameObject.Find("No").GetComponent<Image>().enabled = false;
        GameObject.Find("No").GetComponent<Button>().enabled = false;
        GameObject.Find("No").GetComponentInChildren<TMP_Text>().enabled = false;

    }

    public void OKButtonDisplay()
    {
        GameObject.Find("OK").GetComponent<Image>().enabled = true;
        GameObject.Find("OK").GetComponent<Button>().enabled = true;
        GameObject.Find("OK").GetComponentInChildren<TMP_Text>().enabled = true;
    }

    public void OKButtonHidden()
    {
        GameObject.Find("OK").GetComponent<Image>().enabled = false;
        GameObject.Find("OK").GetComponent<Button>().enabled = false;
        GameObject.Find("OK").GetComponentInChildren<TMP_Text>().enabled = false;
    }

    public void OKButton()
    {
        // Hides the button before closing, since CloseDialogMessage does not touch the buttons.
        OKButtonHidden();
        CloseDialogMessage();
    }

    /// <summary>
    /// Only the first matching branch runs: save (toggle 0), load (1), gamma (3), then the item
    /// config panel if it is at its display position. Index 2 has no branch of its own.
    /// </summary>
    public void YesButton()
    {
        // CG設定のセーブ
        if (Config.Instance.conMenuTog[0].isOn)
        {
            Config.Instance.Saving();
            // NoButton clears the selected save slot toggle, hides the buttons and closes the
            // dialog.
            NoButton();
        }
        else if (Config.Instance.conMenuTog[1].isOn)
        {
            Config.Instance.Loading();
            NoButton();
        }
        else if (Config.Instance.conMenuTog[3].isOn)
        {
            Config.Instance.GanmaSetting();
            YesNoButtonHidden();
            CloseDialogMessage();
        }
        else  if (AddItemConfig.Instance.itemConfig.transform.localPosition == AddItemConfig.Instance.display)
        {
            // The gamma flag is checked before the destroy flag. If neither is set, nothing
            // happens and the dialog stays open.
            if (AddItemConfig.Instance.itemConfigGanmaFlag)
            {
                AddItemConfig.Instance.itemConfigGanmaFlag = false;
                AddItemConfig.Instance.ItemGanmaSetting();
                YesNoButtonHidden();
                CloseDialogMessage();
            }

            else if (AddItemConfig.Instance.itemDestroyFlag)
            {
                AddItemConfig.Instance.ItemDestroy();
                // Trace: menu toggles 0, 1 and 3 are off and the gamma flag is false, so NoButton
                // reaches its destroy branch and clears itemDestroyFlag.
                NoButton();
            }
        }
    }

    public void NoButton()
    {
        if (Config.Instance.conMenuTog[0].isOn || Config.Instance.conMenuTog[1].isOn)
        {
            // Only the first save slot that is on gets cleared. If no slot is on, the loop ends
            // without returning and control falls through to the AddItemConfig checks below.
            for (int i = 0;i<Config.Instance.saveListTog.Length;i++)
            {
                if(Config.Instance.saveListTog[i].isOn)
                {
                    Config.Instance.saveListTog[i].isOn = false;
                    YesNoButtonHidden();
                    CloseDialogMessage();
                    return;
                }
            }
        }
        else if (Config.Instance.conMenuTog[3].isOn)
        {
            // Flips ganmaToggle to the opposite state either way and closes. The return skips the
            // item checks.
            if (Config.Instance.ganmaToggle.isOn)
            {
                Config.Instance.ganmaToggle.isOn = false;
                YesNoButtonHidden();
                CloseDialogMessage();
            }
            else
            {
                Config.Instance.ganmaToggle.isOn = true;
                YesNoButtonHidden();
                CloseDialogMessage();
            }
            return;
        }

        if (AddItemConfig.Instance.itemConfigGanmaFlag) 
        {
            // The flag is cleared first, then the item gamma toggle is flipped to its opposite, as
            // with the config gamma toggle.
            AddItemConfig.Instance.itemConfigGanmaFlag = false;
            if (AddItemConfig.Instance.itemGanmaToggle.isOn)
            {
                AddItemConfig.Instance.itemGanmaToggle.isOn = false;
                YesNoButtonHidden();
                CloseDialogMessage();
            }
            else
            {
                AddItemConfig.Instance.itemGanmaToggle.isOn = true;
                YesNoButtonHidden();
                CloseDialogMessage();
            }
        }
        else if (AddItemConfig.Instance.itemDestroyFlag)
        {
            AddItemConfig.Instance.itemDestroyFlag = false;
            YesNoButtonHidden();
            CloseDialogMessage();
        }
        else
        {
            // The fallback still hides the buttons and closes the dialog.
            YesNoButtonHidden();
            CloseDialogMessage();
        }
    }
}
