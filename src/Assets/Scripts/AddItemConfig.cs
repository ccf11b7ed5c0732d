/*
 * Runs the settings window for the additional items that AdditionalItems holds in its items list.
 * The window is shown or hidden by moving its local position. Shift+W opens it and fills a
 * dropdown with one entry per item, so a dropdown index is also an index into addItem.items.
 * Choosing an entry makes that item's parent object the edit target (curObj), fills the nine
 * position, angle and scale fields, and draws that item as line strips. The public handlers then
 * write field values back to the target, rename it, switch its 2x2 texture colours, or delete it
 * and renumber the items that follow.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddItemConfig : MonoBehaviour
{
    /// <summary>
    /// Set in Start; the methods below go through Instance rather than this, so they act on the
    /// most recently started component.
    /// </summary>
    public static AddItemConfig Instance { get; private set; }

    private TMP_Dropdown dropdown;              //設定対象のドロップダウンリスト

    /// <summary>
    /// Built in the same order as addItem.items, which is what lets the dropdown value index both
    /// lists.
    /// </summary>
    public List<string> itemList;               //ドロップダウンリストの内容

    /// <summary>
    /// Starts as the AddItems root object and is replaced by an item's parent object once
    /// ItemSelect finds a match.
    /// </summary>
    private GameObject curObj;                  //設定中のオブジェクト

    private AdditionalItems addItem;

    public GameObject itemConfig;               //ガイドラインウィンドウ
    private Image noItem;                       //ドロップダウンリストが空の時用

    /// <summary>
    /// The window counts as hidden only when its local position equals hidden exactly; any other
    /// position is treated as open.
    /// </summary>
    public Vector3 display;                     //表示と非表示の座標
    private Vector3 hidden;

    /// <summary>
    /// Set on the frame Shift+W first toggles the window and cleared once the keys are up, so
    /// holding the keys toggles it only once.
    /// </summary>
    private bool pushflag;
    private TMP_InputField rename;              //設定中のオブジェクトの編集枠
    private TMP_Text renameTX;                  //設定中のオブジェクトの編集枠テキスト

    /// <summary>
    /// Both arrays use the same slots: 0 to 2 are X, Y and Z position, 3 to 5 are X, Y and Z angle,
    /// and 6 to 8 are X, Y and Z scale.
    /// </summary>
    private TMP_InputField[] itemField;         //各項目の編集枠
    private TMP_Text[] itemText;                //各項目テキスト

    public Toggle itemGanmaToggle;              //1色系テクスチャガンマ補正切り替えトグル
    public bool itemConfigGanmaFlag;
    public bool itemDestroyFlag;                //選択中オブジェクト削除のメッセージ用
    /// <summary>
    /// True while every mesh uses triangle topology; false while the selected item is drawn as line
    /// strips by ItemSelect.
    /// </summary>
    public bool triangleFlag;

    // Start is called before the first frame update
    void Start()
    {
        // Each lookup below is by scene object name, so renaming any of these objects gives null
        // here and an exception on the GetComponent call.
        Instance = this;
        dropdown = GameObject.Find("ItemSelect").GetComponent<TMP_Dropdown>();
        itemList = new List<string>();
        curObj = GameObject.Find("AddItems");
        addItem = curObj.GetComponent<AdditionalItems>();
        itemConfig = GameObject.Find("ItemConfig");
        noItem = GameObject.Find("NoItem").GetComponent<Image>();
        display = new Vector3(-300, 100, 0);
        hidden = new Vector3(-700, 100, 0);
        pushflag = false;
        itemConfigGanmaFlag = false;
        itemDestroyFlag = false;
        rename = GameObject.Find("Rename").GetComponent<TMP_InputField>();
        renameTX = GameObject.Find("RenameTX").GetComponent<TMP_Text>();

        itemField = new TMP_InputField[9];

        //設定値入力
        itemField[0] = GameObject.Find("ItemXPos").GetComponent<TMP_InputField>();
        itemField[1] = GameObject.Find("ItemYPos").GetComponent<TMP_InputField>();
        itemField[2] = GameObject.Find("ItemZPos").GetComponent<TMP_InputField>();
        itemField[3] = GameObject.Find("ItemXAng").GetComponent<TMP_InputField>();
        itemField[4] = GameObject.Find("ItemYAng").GetComponent<TMP_InputField>();
        itemField[5] = GameObject.Find("ItemZAng").GetComponent<TMP_InputField>();
        itemField[6] = GameObject.Find("ItemXScl").GetComponent<TMP_InputField>();
        itemField[7] = GameObject.Find("ItemYScl").GetComponent<TMP_InputField>();
        itemField[8] = GameObject.Find("ItemZScl").GetComponent<TMP_InputField>();

        itemText = new TMP_Text[9];

        //設定値テキスト表示
        itemText[0] = GameObject.Find("ItemXPosTX").GetComponent<TMP_Text>();
        itemText[1] = GameObject.Find("ItemYPosTX").GetComponent<TMP_Text>();
        itemText[2] = GameObject.Find("ItemZPosTX").GetComponent<TMP_Text>();
        itemText[3] = GameObject.Find("ItemXAngTX").GetComponent<TMP_Text>();
        itemText[4] = GameObject.Find("ItemYAngTX").GetComponent<TMP_Text>();
        itemText[5] = GameObject.Find("ItemZAngTX").GetComponent<TMP_Text>();
        itemText[6] = GameObject.Find("ItemXSclTX").GetComponent<TMP_Text>();
        itemText[7] = GameObject.Find("ItemYSclTX").GetComponent<TMP_Text>();
        itemText[8] = GameObject.Find("ItemZSclTX").GetComponent<TMP_Text>();

        itemGanmaToggle = GameObject.Find("ItemGanma").GetComponent<Toggle>();

        // Starting at true means the first selection has no line-strip item to restore.
        triangleFlag = true;
    }

    //読み込んだ設定オブジェクトのウィンドウを表示(CameraView.csから呼び出し)

    public void ShowItemConfig()
    {
        // Either Shift key together with W counts; this method checks the key state on every call,
        // so it must be called repeatedly for the release branch to reset pushflag.
        if ((Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.W)) || (Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.W)))
        {
            // Opening moves the window to display and rebuilds the dropdown from the current item
            // list.
            if (Instance.itemConfig.transform.localPosition == hidden)
            {
                if (!pushflag)
                {
                    pushflag = true;
                    Instance.itemConfig.transform.localPosition = display;
                    ItemConfigReset();
                }
            }

            else
            {
                if (!pushflag)
                {
                    //Shift+Wで閉じる
                    pushflag = true;
                    // Closing empties the dropdown and, if an item is still drawn as line strips,
                    // switches every mesh back to triangles.
                    Instance.itemConfig.transform.localPosition = hidden;
                    Instance.noItem.enabled = false;
                    Instance.itemList.Clear();
                    Instance.dropdown.ClearOptions();
                    if (!Instance.triangleFlag)
                    {
                        ShowPolygon();
                        Instance.triangleFlag = true;
                    }
                }
            }
        }
        else
        {
            //shift+W離すとbool判定戻る。
            if (pushflag == true)
            {
                // Re-arms the toggle once the key combination is released.
                pushflag = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the dropdown from addItem.items, using the user's name when one is set and the
    /// object name otherwise, then selects the current dropdown entry. With no items, the list gets
    /// the single placeholder "No Item", the noItem image is turned on and every field is blanked.
    /// </summary>
    private void ItemConfigReset()
    {
        Instance.itemList.Clear();
        Instance.dropdown.ClearOptions();

        //追加アイテムが1つ以上ある場合の処理
        if (addItem.items.Count > 0)
        {
            // One entry per item, in list order, which keeps dropdown index i matched to
            // addItem.items[i].
            for (int i = 0; i < addItem.items.Count; i++)
            {
                if (string.IsNullOrEmpty(addItem.items[i].usersName))
                {
                    Instance.itemList.Add(addItem.items[i].addObj.name);
                }
                else
                {
                    Instance.itemList.Add(addItem.items[i].usersName);
                }
            }
            Instance.dropdown.AddOptions(Instance.itemList);
            ItemSelect();
        }
        //追加アイテムが0か存在しなかった場合の処理
        else
        {
            Instance.itemList.Add("No Item");
            Instance.dropdown.AddOptions(Instance.itemList);
            Instance.noItem.enabled = true;

            // Clears both the input fields and the text labels so that nothing from the previously
            // selected item is left on screen.
            for (int i = 0; i < Instance.itemField.Length; i++)
            {
                Instance.itemField[i].text = string.Empty;
                Instance.itemText[i].text = string.Empty;
            }

            Instance.itemGanmaToggle.SetIsOnWithoutNotify(false);
            Instance.rename.text = Instance.itemList[Instance.dropdown.value];
            Instance.renameTX.text = Instance.itemList[Instance.dropdown.value];
        }
    }

    //設定ウィンドウ内表示の更新
    private void ItemConfigPresetData(Transform transform, Vector3 iAngle)
    {
        // Copies the target's state into the fields and labels. Position is read in world space
        // and scale in local space.
        Instance.rename.text = Instance.itemList[Instance.dropdown.value];
        Instance.renameTX.text = Instance.itemList[Instance.dropdown.value];

        Instance.itemField[0].text = transform.position.x.ToString();
        Instance.itemField[1].text = transform.position.y.ToString();
        Instance.itemField[2].text = transform.position.z.ToString();

        Instance.itemField[6].text = transform.localScale.x.ToString();
        Instance.itemField[7].text = transform.localScale.y.ToString();
        Instance.itemField[8].text = transform.localScale.z.ToString();

        Instance.itemText[0].text = transform.position.x.ToString();
        Instance.itemText[1].text = transform.position.y.ToString();
        Instance.itemText[2].text = transform.position.z.ToString();

        Instance.itemText[6].text = transform.localScale.x.ToString();
        Instance.itemText[7].text = transform.localScale.y.ToString();
        Instance.itemText[8].text = transform.localScale.z.ToString();

        // Angles come from the item's stored itemAngle, not from the transform's rotation, so the
        // fields show exactly what was last entered.
        Instance.itemField[3].text = iAngle.x.ToString();
        Instance.itemField[4].text = iAngle.y.ToString();
        Instance.itemField[5].text = iAngle.z.ToString();

        Instance.itemText[3].text = iAngle.x.ToString();
        Instance.itemText[4].text = iAngle.y.ToString();
        Instance.itemText[5].text = iAngle.z.ToString();

        // An item is matched to the target when its object name plus "P" equals the target's name,
        // for example item "Item2" matches parent "Item2P".
        for (int i = 0; i < addItem.items.Count; i++)
        {
            if (addItem.items[i].addObj.name + "P" == Instance.curObj.name)
            {
                Instance.itemGanmaToggle.SetIsOnWithoutNotify(addItem.items[i].ganmaFlag);
            }
        }
    }

    //追加アイテムの選択
    public void ItemSelect()
    {
        // The target switches to the selected item's parent only if the dropdown text matches that
        // item's user name or object name; otherwise curObj keeps its previous object.
        string selectName = Instance.itemList[Instance.dropdown.value];
        //選択中の名前かオブジェクト名が
        if (addItem.items[Instance.dropdown.value].usersName == selectName || addItem.items[Instance.dropdown.value].addObj.name == selectName)
        {
            Instance.curObj = addItem.items[Instance.dropdown.value].addParent;
            Instance.noItem.enabled = false;
        }
        Transform itemPos = Instance.curObj.GetComponent<Transform>();

        Vector3 iAngle = addItem.items[Instance.dropdown.value].itemAngle;

        ItemConfigPresetData(itemPos, iAngle);

        // Restores triangles on every mesh first, so only one item is drawn as line strips at a
        // time.
        if (!Instance.triangleFlag)
        {
            ShowPolygon();
        }

        //名前から数字以外の文字を抜く
        int num = int.Parse(System.Text.RegularExpressions.Regex.Replace(Instance.curObj.name, "[^0-9]", ""));

        // The item index is rebuilt from the digits in the target's name, for example "Item3P"
        // gives "3" and so 3. ItemDestroy renumbers names so that this matches the list position.
        for (int i = 0; i < addItem.items[num].subMap.Length; i++)
        {
            // Redraws each submesh with its own stored indices as a line strip, giving a wireframe
            // view of the selected item.
            addItem.items[num].meshFilter.mesh.SetIndices(addItem.items[num].subMap[i].indices, MeshTopology.LineStrip, i);
        }
        Instance.triangleFlag = false;

        // Turns the camera to face the selected item's world position.
        CameraView.cam.transform.LookAt(itemPos.position);
    }

    //ワイヤーフレーム表示切り替え
    private void ShowPolygon()
    {
        Instance.triangleFlag = true;
        //対象オブジェクトのPolygon形状設定
        if (MeshManager.Instance.meshFilter.mesh.GetTopology(0) != MeshTopology.Triangles)
        {
            // Only submesh 0 is checked; if it is not triangles, every submesh of the main mesh is
            // rebuilt as triangles from its stored indices.
            for (int i = 0; i < MeshManager.Instance.subMap.Length; i++)
            {
                MeshManager.Instance.meshFilter.mesh.SetIndices(MeshManager.Instance.subMap[i].indices, MeshTopology.Triangles, i);
            }
        }

        //対象フォルダ内追加アイテムのPolygon形状設定     
        if (GameObject.FindGameObjectWithTag("AddItem") != null)
        {
            // This runs only when at least one object still has the AddItem tag, and then it
            // restores triangles on every item whose first submesh uses another topology.
            for (int i = 0; i < addItem.items.Count; i++)
            {
                if (addItem.items[i].meshFilter.mesh.GetTopology(0) != MeshTopology.Triangles)
                {

                    for (int j = 0; j < addItem.items[i].subMap.Length; j++)
                    {
                        addItem.items[i].meshFilter.mesh.SetIndices(addItem.items[i].subMap[j].indices, MeshTopology.Triangles, j);
                    }
                }
            }
        }
    }

    //名称変更ボタン
    public void ItemRename()
    {
        //入力欄が空の場合、前の名前を適用する
        if (string.IsNullOrEmpty(Instance.rename.text))
        {
            // An empty field reverts to the current name. A name equal to the current one also
            // changes nothing, because the next branch needs the two to differ.
            Instance.rename.text = Instance.itemList[Instance.dropdown.value];
            Instance.renameTX.text = Instance.itemList[Instance.dropdown.value];
        }
        else if (Instance.itemList[Instance.dropdown.value] != Instance.rename.text)
        {
            //同じ名前のファイルが存在した場合処理終了
            for (int i = 0; i < addItem.items.Count; i++)
            {
                // Checks the new name against every item's user name and object name, so a name
                // like "Item0" is refused even when no user has typed it.
                if (addItem.items[i].usersName == Instance.rename.text || addItem.items[i].addObj.name == Instance.rename.text)
                {
                    var mText = "他のアイテムと同じ\r\n名前は設定できません";
                    Message.Instance.ShowDialogMessage(mText);
                    Message.Instance.OKButtonDisplay();

                    Instance.rename.text = Instance.itemList[Instance.dropdown.value];
                    Instance.renameTX.text = Instance.itemList[Instance.dropdown.value];
                    return;
                }
            }

            // The user name is stored on the item, and the dropdown is rebuilt because only the
            // options list can change its text. The uniqueness check above means IndexOf finds
            // only the renamed entry.
            addItem.items[Instance.dropdown.value].usersName = Instance.rename.text;
            Instance.itemList[Instance.dropdown.value] = Instance.rename.text;
            Instance.dropdown.ClearOptions();
            Instance.dropdown.AddOptions(Instance.itemList);
            Instance.dropdown.SetValueWithoutNotify(Instance.itemList.IndexOf(Instance.rename.text)); //ClearOptionsで0に戻った選択を名称変更したアイテムに戻す
        }
    }

    //回転や座標等の補正オブジェクトの設定
    //X座標
    public void XPosition()
    {
        // On a failed parse, TryParse has already set pos.x to 0, but the return comes before the
        // assignment, so the transform keeps its old position.
        Vector3 pos = Instance.curObj.GetComponent<Transform>().position;
        // float.TryParse follows the current culture, so the decimal separator it accepts depends
        // on the system settings.
        if (!float.TryParse(Instance.itemField[0].text, out pos.x)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().position = pos;
    }
    //Y座標
    public void YPosition()
    {
        Vector3 pos = Instance.curObj.GetComponent<Transform>().position;
        if (!float.TryParse(Instance.itemField[1].text, out pos.y)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().position = pos;
    }
    //Z座標
    public void ZPosition()
    {
        Vector3 pos = Instance.curObj.GetComponent<Transform>().position;
        if (!float.TryParse(Instance.itemField[2].text, out pos.z)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().position = pos;
    }
    //X回転
    public void XAngle()
    {
        // Each angle handler rebuilds the full rotation from the stored itemAngle with one
        // component replaced. For example, with a stored (10, 20, 30) and 45 entered for X, this
        // gives Euler(45, 20, 30), and 45 is stored.
        Vector3 iAngle = addItem.items[Instance.dropdown.value].itemAngle;
        // Angles are parsed as int, so an entry such as "12.5" is rejected and reported through
        // NumberError.
        if (!int.TryParse(Instance.itemField[3].text, out int iAng)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localRotation = Quaternion.Euler(iAng, iAngle.y, iAngle.z);
        addItem.items[Instance.dropdown.value].itemAngle.x = iAng;
    }

    //Y回転
    public void YAngle()
    {
        Vector3 iAngle = addItem.items[Instance.dropdown.value].itemAngle;
        if (!int.TryParse(Instance.itemField[4].text, out int iAng)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localRotation = Quaternion.Euler(iAngle.x, iAng, iAngle.z);
        addItem.items[Instance.dropdown.value].itemAngle.y = iAng;
    }
    //Z回転
    public void ZAngle()
    {
        Vector3 iAngle = addItem.items[Instance.dropdown.value].itemAngle;
        if (!int.TryParse(Instance.itemField[5].text, out int iAng)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localRotation = Quaternion.Euler(iAngle.x, iAngle.y, iAng);
        addItem.items[Instance.dropdown.value].itemAngle.z = iAng;
    }

    //x拡大
    public void XScale()
    {
        // Scale is set in local space, so the result is relative to the object's parent.
        Vector3 scl = Instance.curObj.GetComponent<Transform>().localScale;
        if (!float.TryParse(Instance.itemField[6].text, out scl.x)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localScale = scl;
    }
    //y拡大
    public void YScale()
    {
        Vector3 scl = Instance.curObj.GetComponent<Transform>().localScale;
        if (!float.TryParse(Instance.itemField[7].text, out scl.y)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localScale = scl;
    }
    //z拡大
    public void ZScale()
    {
        Vector3 scl = Instance.curObj.GetComponent<Transform>().localScale;
        if (!float.TryParse(Instance.itemField[8].text, out scl.z)) { Config.Instance.NumberError(); return; }
        Instance.curObj.GetComponent<Transform>().localScale = scl;
    }

    //テクスチャのガンマ補完ボタン
    public void ItemGanmaToggle()
    {
        // Only opens the confirmation dialog; the colour change itself happens in
        // ItemGanmaSetting.
        var mText = "オブジェクトの色調が一部変更\r\nされますが、よろしいですか？";
        Message.Instance.ShowDialogMessage(mText);
        Message.Instance.YesNoButtonDisplay();
        // Set here and not cleared anywhere in this class.
        Instance.itemConfigGanmaFlag = true;
    }

    //テクスチャのガンマ補完上記ウィンドウでのYesボタン用
    public void ItemGanmaSetting()
    {
        // Applies the toggle to the item whose object name plus "P" matches the target. Items with
        // an empty vertMap are skipped, and the method returns after the first match.
        for (int i = 0; i < addItem.items.Count; i++)
        {
            if (addItem.items[i] != null && addItem.items[i].vertMap.Count > 0 && addItem.items[i].addObj.name + "P" == Instance.curObj.name)
            {
                for (int j = 0; j < addItem.items[i].mesh.subMeshCount; j++)
                {
                    // Only 2x2 textures are changed, which matches the four colour slots written
                    // below.
                    if (addItem.items[i].meshRenderer.materials[j].mainTexture.width == 2 &&
                                    addItem.items[i].meshRenderer.materials[j].mainTexture.height == 2)
                    {
                        var texture2D = (Texture2D)addItem.items[i].meshRenderer.materials[j].mainTexture;

                        // Pixel (0,0) is taken as the single colour. With the toggle off, each
                        // channel is raised to the power 2.2, so 0.5 becomes about 0.218.
                        if (!Instance.itemGanmaToggle.isOn)
                        {
                            float r = Mathf.Pow(texture2D.GetPixel(0, 0).r, 2.2f);
                            float g = Mathf.Pow(texture2D.GetPixel(0, 0).g, 2.2f);
                            float b = Mathf.Pow(texture2D.GetPixel(0, 0).b, 2.2f);
                            for (int p = 0; p < 4; p++)
                            {
                                addItem.items[i].subMap[j].colors[p] = new Color(r, g, b, 1.0f);
                            }
                        }
                        else
                        {
                            // With the toggle on, each channel is raised to the power 1/2.2, so
                            // 0.5 becomes about 0.730. Since the source is read from the texture
                            // each time, toggling off and then on brings 0.5 back to about 0.5,
                            // apart from 8-bit rounding.
                            float r = Mathf.Pow(texture2D.GetPixel(0, 0).r, 1.0f / 2.2f);
                            float g = Mathf.Pow(texture2D.GetPixel(0, 0).g, 1.0f / 2.2f);
                            float b = Mathf.Pow(texture2D.GetPixel(0, 0).b, 1.0f / 2.2f);
                            for (int p = 0; p < 4; p++)
                            {
                                addItem.items[i].subMap[j].colors[p] = new Color(r, g, b, 1.0f);
                            }
                        }

                        // The new colours are written into the texture's pixels, and Apply is
                        // needed before the change shows on the GPU.
                        texture2D.SetPixels32(addItem.items[i].subMap[j].colors);
                        texture2D.Apply();
                        addItem.items[i].meshRenderer.materials[j].SetTexture(MeshManager.Instance.TexID, texture2D);
                    }
                }

                // Stored so that ItemConfigPresetData can set the toggle again the next time this
                // item is selected.
                addItem.items[i].ganmaFlag = Instance.itemGanmaToggle.isOn;
                return;
            }
        }
    }

    //ItemConfigウィンドウの削除ボタン
    public void ItemDestroyButton()
    {
        var mText = "選択中のオブジェクトを削除\r\nしますが、よろしいですか？";
        Message.Instance.ShowDialogMessage(mText);
        Message.Instance.YesNoButtonDisplay();

        // As with the colour toggle, this only records which confirmation is pending and is not
        // cleared in this class.
        Instance.itemDestroyFlag = true;
    }

    //Yesでオブジェクト削除
    public void ItemDestroy()
    {
        // Removes the item whose object name plus "P" matches the target, destroys the target's
        // object, renumbers the remaining items and rebuilds the window.
        for (int i = 0; i < addItem.items.Count; i++)
        {
            //オブジェクトとその親の名前をdeleteにする
            if (addItem.items[i].addObj.name + "P" == Instance.curObj.name)
            {
                // Unity's Destroy takes effect only at the end of the frame, so the renaming and
                // retagging below keep the doomed objects from matching name or tag lookups before
                // then, such as the AddItem tag check in ShowPolygon.
                addItem.items[i].addObj.name = "delete";
                addItem.items[i].addParent.name = "deleteP";

                addItem.items[i].addObj.tag = "delete";
                addItem.items[i].addParent.tag = "delete";

                // After RemoveAt, index i refers to the item that followed the removed one, which
                // is where renumbering begins.
                addItem.items.RemoveAt(i);

                Destroy(Instance.curObj);

                //削除したアイテム以降が残っている場合、オブジェクトの名前を振り直す
                if (i < addItem.items.Count)
                {
                    // For example, deleting Item1 from Item0 to Item3 renames Item2 to Item1 and
                    // Item3 to Item2, keeping each name's digits equal to the list index that
                    // ItemSelect parses.
                    for (; i < addItem.items.Count; i++)
                    {
                        addItem.items[i].addObj.name = "Item" + i;
                        addItem.items[i].addParent.name = "Item" + i + "P";
                    }
                }

                //オブジェクトが0の場合はgameObjectデータ除去
                if (addItem.items.Count == 0)
                {
                    addItem.items.Clear();
                    Instance.curObj = addItem.gameObject; //削除したオブジェクトを指したままにせず、Startと同じAddItemsに戻す
                }

                // Rebuilds the dropdown from the shortened list; if any items remain, ItemSelect
                // runs on whatever index the dropdown holds after it is refilled.
                ItemConfigReset();
                // The loop must stop here because i was advanced by the renumbering loop and the
                // list has changed.
                break;
            }
        }
    }
}
