/*
 * Checks added items from end to end. Each test opens the Cube model, adds copies of an
 * eight-corner box, and then works the item window through Run command strings (key, set, call,
 * show). It reads back the objects, the item dropdown, the input fields and the message text. The
 * box spans x 2–4, y 0–2 and z 5–7, so its centre is (3, 1, 6), which is where the tests expect an
 * item's parent to stand. Setting a UI value changes nothing by itself; the call that follows
 * stands in for the control's event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ItemTests : Scene
{
    /// <summary>
    /// Each of the six quads lists its own four corners, which fits the 24 vertices the tests
    /// expect (6 × 4). Cut into two triangles each, the quads give the 36 indices seen for Item1.
    /// </summary>
    const string BoxObj = "v 2 0 5\nv 4 0 5\nv 4 2 5\nv 2 2 5\nv 2 0 7\nv 4 0 7\nv 4 2 7\nv 2 2 7\n" +
        "usemtl Grey\nf 1 2 3 4\nf 5 8 7 6\nf 1 5 6 2\nf 4 3 7 8\nf 1 4 8 5\nf 2 6 7 3\n";
    const string BoxMtl = "newmtl Grey\nKd 0.5 0.5 0.5\n";

    string Box(string name = "box") => Model(name, BoxObj, BoxMtl);

    /// <summary>
    /// Two items read "Item0,Item1", and an empty list reads the single entry "No Item".
    /// </summary>
    static string Options => string.Join(",", Get<TMP_Dropdown>("ItemSelect").options.ConvertAll(o => o.text));

    [Fact]
    public void AnAddedItemStandsUnderItsParentAtItsOwnCentre()
    {
        Open(Cube());
        AddItem(Box());

        string item = Run("show Item0");
        Assert.Contains("Item0 [AddItem]", item);
        Assert.Contains("parent Item0P", item);
        Assert.Contains("MeshFilter: 24 vertices", item);
        // 186 fits Kd 0.5 brightened by gamma: 0.5^(1/2.2) × 255 ≈ 186.1.
        Assert.Contains("first pixel (186, 186, 186, 255)", item);
        Assert.Equal(new Vector3(3, 1, 6), GameObject.Find("Item0P").transform.position);
        Assert.Equal(new Vector3(-1, 1, 1), GameObject.Find("Item0P").transform.localScale);
    }

    [Fact]
    public void AnItemWithoutItsMtlGivesAMessage()
    {
        Open(Cube());
        AddItem(Model("bare", BoxObj, null));

        Assert.Contains("bare.mtlファイルがありません", MessageText);
        Assert.Contains("first pixel (128, 128, 128, 255)", Run("show Item0"));
    }

    [Fact]
    public void TheItemWindowListsSelectsAndMovesItems()
    {
        Open(Cube());
        Run("key LeftShift W");
        Assert.Equal(new Vector3(-300, 100, 0), GameObject.Find("ItemConfig").transform.localPosition);
        Assert.Equal("No Item", Options);
        Assert.True(Get<Image>("NoItem").enabled);
        Run("show ItemConfig", "key RightShift W");
        Assert.Equal(new Vector3(-700, 100, 0), GameObject.Find("ItemConfig").transform.localPosition);

        AddItem(Box());
        AddItem(Box("box2"));
        Run("show ItemConfig", "key LeftShift W", "set ItemSelect value 1", "call AddItemConfig ItemSelect");
        Assert.Equal("Item0,Item1", Options);
        Assert.Contains("submesh 0: 36 indices LineStrip", Run("show Item1"));
        // Selecting Item1 turns the camera toward that item's centre, (3, 1, 6), to within one
        // degree.
        Assert.Equal(0, Vector3.Angle(Camera.main.transform.localRotation * new Vector3(0, 0, 1), new Vector3(3, 1, 6) - Camera.main.transform.position), 1);
        Assert.Equal("3", Get<TMP_InputField>("ItemXPos").text);

        Run("set ItemXPos text 8", "call AddItemConfig XPosition", "set ItemYAng text 45", "call AddItemConfig YAngle", "set ItemZScl text 2", "call AddItemConfig ZScale");
        Transform parent = GameObject.Find("Item1P").transform;
        Assert.Equal(8, parent.position.x);
        Assert.Equal(45, parent.localEulerAngles.y, 3);
        Assert.Equal(2, parent.localScale.z);
        Assert.Equal(3, GameObject.Find("Item0P").transform.position.x);

        // The OK press closes the message raised by the empty X text, so the message checked here
        // comes from 4.5, which the angle field also refuses. Neither entry moves or turns the
        // parent.
        Run("set ItemXPos text", "call AddItemConfig XPosition", "call Message OKButton", "set ItemYAng text 4.5", "call AddItemConfig YAngle");
        Assert.Equal("数値の取得に失敗しました", MessageText);
        Assert.Equal(8, parent.position.x);
        Assert.Equal(45, parent.localEulerAngles.y, 3);
    }

    [Fact]
    public void RenamingKeepsTheOldNameWhenEmptyAndRefusesANameInUse()
    {
        Open(Cube());
        AddItem(Box());
        AddItem(Box("box2"));
        Run("key LeftShift W");

        Run("set Rename text", "call AddItemConfig ItemRename");
        Assert.Equal("Item0", Get<TMP_InputField>("Rename").text);

        Run("set Rename text Item1", "call AddItemConfig ItemRename");
        Assert.Equal("他のアイテムと同じ\r\n名前は設定できません", MessageText);
        Assert.Equal("Item0,Item1", Options);
        Run("call Message OKButton");

        Run("set Rename text Chair", "call AddItemConfig ItemRename");
        Assert.Equal("Chair,Item1", Options);
        Assert.Equal("Chair", Get<AdditionalItems>("Item0").usersName);

        // Once the selection moves to index 1, the rename and the angle reach Item1 only, and the
        // two angle checks below tell the items apart.
        Run("set ItemSelect value 1", "call AddItemConfig ItemSelect", "set Rename text Desk", "call AddItemConfig ItemRename", "set ItemYAng text 45", "call AddItemConfig YAngle");
        Assert.Equal("Chair,Desk", Options);
        Assert.Equal(45, Get<AdditionalItems>("Item1").itemAngle.y);
        Assert.Equal(0, Get<AdditionalItems>("Item0").itemAngle.y);
    }

    [Fact]
    public void ItemGammaAppliesOrUndoesOnYesAndPutsTheToggleBackOnNo()
    {
        Open(Cube());
        AddItem(Box());
        Run("key LeftShift W");
        Assert.True(Get<Toggle>("ItemGanma").isOn);

        // Yes commits turning gamma off: the grey drops from 186 to 127 and the message closes.
        Run("set ItemGanma isOn false", "call AddItemConfig ItemGanmaToggle", "call Message YesButton");
        Assert.Contains("first pixel (127, 127, 127, 255)", Run("show Item0"));
        Assert.False(Get<AdditionalItems>("Item0").ganmaFlag);
        Assert.False(MessageShown);

        // No cancels the change, so the toggle is put back to off and the texture stays at 127.
        Run("set ItemGanma isOn true", "call AddItemConfig ItemGanmaToggle", "call Message NoButton");
        Assert.False(Get<Toggle>("ItemGanma").isOn);
        Assert.Contains("first pixel (127, 127, 127, 255)", Run("show Item0"));

        Run("set ItemGanma isOn true", "call AddItemConfig ItemGanmaToggle", "call Message YesButton");
        Assert.Contains("first pixel (186, 186, 186, 255)", Run("show Item0"));
    }

    [Fact]
    public void DestroyingAnItemRenumbersTheRest()
    {
        Open(Cube());
        AddItem(Box());
        AddItem(Box("box2"));
        Run("key LeftShift W", "set ItemXPos text 9", "call AddItemConfig XPosition");

        // Item0 was selected and moved to x 9 first. No keeps both items; Yes destroys Item0, and
        // the former Item1, still at x 3, now answers to Item0.
        Run("call AddItemConfig ItemDestroyButton", "call Message NoButton");
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("AddItem").Length);

        Run("call AddItemConfig ItemDestroyButton", "call Message YesButton");
        Assert.Single(GameObject.FindGameObjectsWithTag("AddItem"));
        Assert.Null(GameObject.Find("Item1P"));
        Assert.Equal(3, GameObject.Find("Item0P").transform.position.x);
        Assert.Equal("Item0", Options);
        Assert.False(MessageShown);
    }
}
