/*
 * Saves and restores the whole scene state as a JSON file in StreamingAssets/Save, chosen by
 * whichever save-slot toggle is on. SAVE collects the camera, light, speeds, main mesh, ground and
 * every added item from the scene singletons into a fresh SaveData and writes it. LOAD clears the
 * current meshes and added items, reads the file back, pushes the values into the same singletons,
 * and rebuilds the geometry through MeshManager.LoadMesh, Ground.GroundCreate and
 * AdditionalItems.LoadItems. Both methods find scene objects by name, so the names "MeshParent",
 * "GroundParent" and "Item{n}P" must stay in sync with the scene and with each other. Start must
 * run before either method, because it sets the data and addItem fields they use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Snapshot that SAVE replaces with a new SaveData and LOAD replaces with the one parsed from
    /// the file. LOAD also reads its dataPath when no slot toggle is on.
    /// </summary>
    private SaveData data;
    /// <summary>
    /// Holder of the added-item list, found once in Start on the "AddItems" object. Item order in
    /// its list matches the "Item{n}" and "Item{n}P" names.
    /// </summary>
    private AdditionalItems addItem;

    /// <summary>
    /// Prefab cloned once per saved item in LOAD. It is looked up again as "Item(Clone)", so its
    /// name must be "Item".
    /// </summary>
    public GameObject item;
    /// <summary>
    /// Parent prefab for each loaded item, looked up again as "ItemP(Clone)".
    /// </summary>
    public GameObject itemP;

    private void Start()
    {
        data = new SaveData();
        addItem = GameObject.Find("AddItems").GetComponent<AdditionalItems>();
    }

    public void SAVE()
    {
        string json;
        // A fresh object, so fields whose guards fail below keep their SaveData defaults instead
        // of values from an earlier save or load.
        data = new SaveData();

        // If several slot toggles are on, the highest index wins. With toggle 2 on, the path ends
        // in \StreamingAssets\Save\Data2.json.
        for (int i = 0; i < Config.Instance.saveListTog.Length; i++)
        {
            if (Config.Instance.saveListTog[i].isOn)
            {
                data.dataPath = Application.dataPath + string.Format("\\StreamingAssets\\Save\\Data{0}.json", i);
            }
        }

        data.cameraPosition = CameraView.cam.gameObject.transform.position;
        data.cameraAngle = CameraView.cam.gameObject.transform.localRotation;

        data.lightAngle = Config.Instance.shineAngle;

        data.moveSpeed = CameraView.Instance.MoveSpeed;
        data.rotateSpeed = CameraView.Instance.RotateSpeed;

        // Object and ground rotations come from Config rather than the transforms, so the stored
        // angle is the Euler value kept in Config.
        data.objPosition = GameObject.Find("MeshParent").GetComponent<Transform>().position;
        data.objAngle = Config.Instance.objAngle;
        data.objScale = GameObject.Find("MeshParent").GetComponent<Transform>().localScale;

        data.groundPosition = GameObject.Find("GroundParent").GetComponent<Transform>().position;
        data.groundAngle = Config.Instance.groAngle;
        data.groundScale = GameObject.Find("GroundParent").GetComponent<Transform>().localScale;

        data.ganmaFlag = GameObject.Find("Ganma").GetComponent<Toggle>().isOn;
        data.reverseFlag = GameObject.Find("形状反転").GetComponent<Toggle>().isOn;

        data.groundFlag = GameObject.Find("地面表示").GetComponent<Toggle>().isOn;

        data.vertMap = MeshManager.Instance.vertMap;
        // Normals and UVs are copied only when present and non-empty. Otherwise the SaveData
        // defaults are written.
        if (MeshManager.Instance.normalMap != null && MeshManager.Instance.normalMap.Count > 0)
        {
            data.normalMap = MeshManager.Instance.normalMap;
        }
        if (MeshManager.Instance.uvMap != null && MeshManager.Instance.uvMap.Count > 0)
        {
            data.uvMap = MeshManager.Instance.uvMap;
        }
        // Sub-meshes become new SaveData.SubMesh entries. The index, colour and texture arrays are
        // assigned directly into them, not rebuilt.
        data.subMap = new SaveData.SubMesh[MeshManager.Instance.subMap.Length];
        data.MaxX = MeshManager.Instance.MaxX;
        data.MaxY = MeshManager.Instance.MaxY;
        data.MaxZ = MeshManager.Instance.MaxZ;
        data.MinX = MeshManager.Instance.MinX;
        data.MinY = MeshManager.Instance.MinY;
        data.MinZ = MeshManager.Instance.MinZ;

        data.groTexPath = Ground.Instance.texPath;
        data.groColor = Ground.Instance.groColor;
        data.groU = Ground.Instance.groU;
        data.groV = Ground.Instance.groV;

        for (int j = 0; j < MeshManager.Instance.subMap.Length; j++)
        {
            data.subMap[j] = new SaveData.SubMesh();
            data.subMap[j].indices = MeshManager.Instance.subMap[j].indices;
            if (MeshManager.Instance.subMap[j].colors != null && MeshManager.Instance.subMap[j].colors.Length > 0)
            {
                data.subMap[j].colors = MeshManager.Instance.subMap[j].colors;
            }
            if (MeshManager.Instance.subMap[j].texByte != null && MeshManager.Instance.subMap[j].texByte.Length > 0)
            {
                data.subMap[j].texByte = MeshManager.Instance.subMap[j].texByte;
            }
        }

        // Each item's position and scale are read from its parent object "Item{k}P". This relies
        // on item k in the list owning the parent with that index, which LOAD sets up by naming.
        if (addItem.items != null && addItem.items.Count > 0)
        {
            data.items = new SaveData.AdditionalItems[addItem.items.Count];
            for (int k = 0; k < addItem.items.Count; k++)
            {
                data.items[k] = new SaveData.AdditionalItems();
                data.items[k].itemPosition = GameObject.Find(string.Format("Item{0}P", k)).GetComponent<Transform>().position;
                data.items[k].itemAngle = addItem.items[k].itemAngle;
                data.items[k].itemScale = GameObject.Find(string.Format("Item{0}P", k)).GetComponent<Transform>().localScale;

                data.items[k].vertMap = addItem.items[k].vertMap;
                if (addItem.items[k].normalMap != null && addItem.items[k].normalMap.Count > 0)
                {
                    data.items[k].normalMap = addItem.items[k].normalMap;
                }
                
                data.items[k].uvMap = addItem.items[k].uvMap;
                data.items[k].subMap = new SaveData.SubMesh[addItem.items[k].subMap.Length];
                for (int j = 0; j < addItem.items[k].subMap.Length; j++)
                {
                    data.items[k].subMap[j] = new SaveData.SubMesh();
                    data.items[k].subMap[j].indices = addItem.items[k].subMap[j].indices;
                    if (addItem.items[k].subMap[j].colors != null && addItem.items[k].subMap[j].colors.Length > 0)
                    {
                        data.items[k].subMap[j].colors = addItem.items[k].subMap[j].colors;
                    }
                    if (addItem.items[k].subMap[j].texByte != null && addItem.items[k].subMap[j].texByte.Length > 0)
                    {
                        data.items[k].subMap[j].texByte = addItem.items[k].subMap[j].texByte;
                    }
                }
                data.items[k].ganmaFlag = addItem.items[k].ganmaFlag;
                data.items[k].MaxX = addItem.items[k].MaxX;
                data.items[k].MaxY = addItem.items[k].MaxY;
                data.items[k].MaxZ = addItem.items[k].MaxZ;
                data.items[k].MinX = addItem.items[k].MinX;
                data.items[k].MinY = addItem.items[k].MinY;
                data.items[k].MinZ = addItem.items[k].MinZ;

                // A null or empty user name is left at its default.
                if (!string.IsNullOrEmpty(addItem.items[k].usersName))
                {
                    data.items[k].usersName = addItem.items[k].usersName;
                }
            }
        }

        json = JsonUtility.ToJson(data);
        // Passing false overwrites any existing file in the slot rather than appending to it.
        StreamWriter streamWriter = new StreamWriter(data.dataPath, false);
        streamWriter.WriteLine(json);
        streamWriter.Close();
    }

    /// <summary>
    /// Order matters here: tear down the current scene, read the file, rebuild meshes, and only
    /// then apply the saved transforms and visibility.
    /// </summary>
    public void LOAD()
    {
        // Parents go back to identity, and the mesh objects are detached and moved to the origin.
        // Meshes are then rebuilt in a neutral frame, and the saved transforms are applied
        // afterwards.
        MeshManager.Instance.meshParent.transform.position = Vector3.zero;
        MeshManager.Instance.meshParent.transform.localRotation = Quaternion.identity;
        MeshManager.Instance.meshParent.transform.localScale = Vector3.one;
        MeshManager.Instance.meshObj.transform.parent = null;
        MeshManager.Instance.meshObj.transform.position = Vector3.zero;
        MeshManager.Instance.mesh.Clear();
        MeshManager.Instance.vertMap.Clear();
        if (MeshManager.Instance.normalMap != null && MeshManager.Instance.normalMap.Count > 0)
        {
            MeshManager.Instance.normalMap.Clear();
        }
        MeshManager.Instance.uvMap.Clear();
        MeshManager.Instance.subMap = null;

        Ground.Instance.groundParent.transform.position = Vector3.zero;
        Ground.Instance.groundParent.transform.localRotation = Quaternion.identity;
        Ground.Instance.groundParent.transform.localScale = Vector3.one;
        Ground.Instance.ground.transform.parent = null;
        Ground.Instance.ground.transform.position = Vector3.zero;
        Ground.Instance.mesh.Clear();
        Ground.Instance.vertMap.Clear();
        Ground.Instance.uvMap.Clear();

        // Old items are renamed and retagged before Destroy, because Unity defers destruction to
        // the end of the frame. Without this, the Find calls for "Item{n}P" and the "AddItem" tag
        // lookups later in this method would still hit the old objects.
        if (GameObject.FindGameObjectsWithTag("AddItem") != null)
        {
            foreach (var obj in GameObject.FindGameObjectsWithTag("AddItem"))
            {
                // Each tagged item's parent is found by appending "P" to the item's name, for
                // example "Item0" to "Item0P".
                GameObject obj2 = GameObject.Find(obj.name + "P");
                obj.name = "delete";
                obj2.name = "deleteP";
                obj.tag = "delete";
                obj2.tag = "delete";
                Destroy(obj2);
            }
            addItem.items.Clear();
        }

        // Same slot choice as in SAVE. With no toggle on, dataPath keeps whatever the current data
        // object held.
        for (int i = 0; i < Config.Instance.saveListTog.Length; i++)
        {
            if (Config.Instance.saveListTog[i].isOn)
            {
                data.dataPath = Application.dataPath + string.Format("\\StreamingAssets\\Save\\Data{0}.json", i);
            }
        }

        StreamReader sr = new StreamReader(data.dataPath);
        string json = sr.ReadToEnd();
        sr.Close();
        // The parsed object replaces data, so later reads in this method use only file values.
        data = JsonUtility.FromJson<SaveData>(json);

        CameraView.cam.gameObject.transform.position = data.cameraPosition;
        CameraView.cam.gameObject.transform.localRotation = data.cameraAngle;

        Config.Instance.shineAngle = data.lightAngle;
        // The light rotation is rebuilt from the stored Euler angles, not saved as a quaternion.
        CameraView.directionalLight.gameObject.transform.localRotation = Quaternion.Euler(data.lightAngle.x, data.lightAngle.y, data.lightAngle.z);

        Config.Instance.moveSlider = GameObject.Find("MoveSpeed").GetComponent<Slider>();
        // The slider holds the fourth root of the stored speed, and MoveSpeed is then assigned the
        // slider value. A saved speed of 16 sets the slider and MoveSpeed to 2.
        Config.Instance.moveSlider.value = Mathf.Pow(data.moveSpeed, 1.0f / 4.0f);
        CameraView.Instance.MoveSpeed = Config.Instance.moveSlider.value;
        Config.Instance.rotateSlider = GameObject.Find("RotateSpeed").GetComponent<Slider>();
        // Rotation uses the square root. A saved 9 becomes 3 on both the slider and RotateSpeed.
        Config.Instance.rotateSlider.value = Mathf.Pow(data.rotateSpeed, 1.0f / 2.0f);
        CameraView.Instance.RotateSpeed = Config.Instance.rotateSlider.value;

        MeshManager.Instance.vertMap = data.vertMap;
        if (data.normalMap != null && data.normalMap.Count > 0)
        {
            MeshManager.Instance.normalMap = data.normalMap;
        }
        MeshManager.Instance.uvMap = data.uvMap;
        // MeshManager's sub-meshes are rebuilt from the file. Colours and textures are assigned
        // only when non-empty.
        MeshManager.Instance.subMap = new MeshManager.SubMesh[data.subMap.Length];
        for (int i = 0; i < data.subMap.Length; i++)
        {
            MeshManager.Instance.subMap[i] = new MeshManager.SubMesh();
            MeshManager.Instance.subMap[i].indices = data.subMap[i].indices;
            if (data.subMap[i].colors != null && data.subMap[i].colors.Length > 0)
            {
                MeshManager.Instance.subMap[i].colors = data.subMap[i].colors;
            }
            if (data.subMap[i].texByte != null && data.subMap[i].texByte.Length > 0)
            {
                MeshManager.Instance.subMap[i].texByte = data.subMap[i].texByte;
            }
        }
        MeshManager.Instance.MaxX = data.MaxX;
        MeshManager.Instance.MaxY = data.MaxY;
        MeshManager.Instance.MaxZ = data.MaxZ;
        MeshManager.Instance.MinX = data.MinX;
        MeshManager.Instance.MinY = data.MinY;
        MeshManager.Instance.MinZ = data.MinZ;

        Ground.Instance.texPath = data.groTexPath;
        Ground.Instance.groColor = data.groColor;
        Ground.Instance.groU = data.groU;
        Ground.Instance.groV = data.groV;

        // Geometry is built from the maps and bounds assigned above, so those assignments must
        // come first.
        MeshManager.Instance.LoadMesh();
        Ground.Instance.GroundCreate(data.groColor, data.groTexPath, data.groU, data.groV);

        // Transforms are applied after the rebuild, onto the parents that were reset to identity
        // at the start.
        GameObject.Find("MeshParent").GetComponent<Transform>().position = data.objPosition;
        Config.Instance.objAngle = data.objAngle;
        GameObject.Find("MeshParent").GetComponent<Transform>().localRotation = Quaternion.Euler(data.objAngle);
        GameObject.Find("MeshParent").GetComponent<Transform>().localScale = data.objScale;
        GameObject.Find("GroundParent").GetComponent<Transform>().position = data.groundPosition;
        Config.Instance.groAngle = data.groundAngle;
        GameObject.Find("GroundParent").GetComponent<Transform>().localRotation = Quaternion.Euler(data.groundAngle);
        GameObject.Find("GroundParent").GetComponent<Transform>().localScale = data.groundScale;

        // These toggles are set without firing their change events. The ground toggle below is set
        // through isOn, which does notify its listeners.
        Config.Instance.ganmaToggle.SetIsOnWithoutNotify(data.ganmaFlag);
        Config.Instance.reverseToggle.SetIsOnWithoutNotify(data.reverseFlag);

        Config.Instance.groundToggle.isOn = data.groundFlag;
        // When the ground is off, its renderer is hidden directly as well.
        if (!data.groundFlag)
        {
            Ground.Instance.meshRenderer.enabled = false;
        }

        if (data.items != null && data.items.Length > 0)
        {
            // A new list replaces the one cleared above, so item index i here becomes the n in
            // "Item{n}" and "Item{n}P".
            addItem.items = new List<AdditionalItems>();
            for(int i = 0; i < data.items.Length; i++)
            {
                // The clone is located by its default name "Item(Clone)" and renamed right away.
                // The next iteration's Find then picks up only the newly spawned clone.
                Instantiate(item, Vector3.zero, Quaternion.identity);
                addItem.items.Add(GameObject.Find("Item(Clone)").GetComponent<AdditionalItems>());
                addItem.items[i].addObj = GameObject.Find("Item(Clone)");
                addItem.items[i].addObj.name = string.Format("Item{0}", i);
                addItem.items[i].vertMap = data.items[i].vertMap;

                if (data.items[i].normalMap.Count > 0)
                {
                    addItem.items[i].normalMap = data.items[i].normalMap;
                }
                
                addItem.items[i].uvMap = data.items[i].uvMap;
                addItem.items[i].subMap = new AdditionalItems.SubMesh[data.items[i].subMap.Length];
                for (int j = 0; j < data.items[i].subMap.Length; j++)
                {
                    addItem.items[i].subMap[j] = new AdditionalItems.SubMesh();
                    addItem.items[i].subMap[j].indices = data.items[i].subMap[j].indices;
                    if (data.items[i].subMap[j].colors.Length > 0)
                    {
                        addItem.items[i].subMap[j].colors = data.items[i].subMap[j].colors;
                    }
                    if (data.items[i].subMap[j].texByte.Length > 0)
                    {
                        addItem.items[i].subMap[j].texByte = data.items[i].subMap[j].texByte;
                    }
                }
                addItem.items[i].MaxX = data.items[i].MaxX;
                addItem.items[i].MaxY = data.items[i].MaxY;
                addItem.items[i].MaxZ = data.items[i].MaxZ;
                addItem.items[i].MinX = data.items[i].MinX;
                addItem.items[i].MinY = data.items[i].MinY;
                addItem.items[i].MinZ = data.items[i].MinZ;

                addItem.items[i].ganmaFlag = data.items[i].ganmaFlag;

                addItem.items[i].usersName = data.items[i].usersName;

                // Builds the item's mesh from the maps, sub-meshes and bounds assigned above.
                addItem.items[i].LoadItems(addItem.items[i], i);

                Instantiate(itemP, Vector3.zero, Quaternion.identity);
                addItem.items[i].addParent = GameObject.Find("ItemP(Clone)");
                addItem.items[i].addParent.name = string.Format("Item{0}P", i);
                // The parent starts at the centre of the item's bounding box. For MaxX 4 and MinX
                // -2, x is 1.
                addItem.items[i].addParent.transform.position =
                    new Vector3((data.items[i].MaxX + data.items[i].MinX) / 2.0f, (data.items[i].MaxY + data.items[i].MinY) / 2.0f, (data.items[i].MaxZ + data.items[i].MinZ) / 2.0f);
                // Reparenting keeps the item's world position, so moving or rotating the parent
                // afterwards pivots the item around its bounds centre.
                addItem.items[i].addObj.transform.parent = addItem.items[i].addParent.transform;
                // A mirroring X scale that the saved scale below replaces.
                addItem.items[i].addParent.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

                // Overrides the centre position and scale with the saved values, looking the
                // parent up by the name just assigned.
                GameObject.Find(string.Format("Item{0}P", i)).GetComponent<Transform>().position = data.items[i].itemPosition;
                addItem.items[i].itemAngle = data.items[i].itemAngle;
                GameObject.Find(string.Format("Item{0}P", i)).GetComponent<Transform>().localRotation = Quaternion.Euler(data.items[i].itemAngle);
                GameObject.Find(string.Format("Item{0}P", i)).GetComponent<Transform>().localScale = data.items[i].itemScale;
            }
        }

        // When meshes are hidden, all renderers are turned off. The ground is handled only if it
        // was shown, since it was already hidden above otherwise.
        if (!Message.Instance.showMesh)
        {
            MeshManager.Instance.meshRenderer.enabled = false;
            if (data.groundFlag)
            {
                Ground.Instance.meshRenderer.enabled = false;
            }
            if (GameObject.FindGameObjectWithTag("AddItem") != null)
            {
                foreach (var obj in GameObject.FindGameObjectsWithTag("AddItem"))
                {
                    obj.GetComponent<MeshRenderer>().enabled = false;
                }
            }
        }
    }
}
