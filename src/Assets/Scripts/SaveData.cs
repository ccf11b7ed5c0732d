/*
 * Holds one saved session as plain serializable fields: the source path, the camera and light, the
 * speeds, the main object's transform, raw mesh lists and bounds, the ground settings, and an
 * array of extra items. Each item carries its own transform, mesh and bounds. The nested SubMesh
 * type is shared by the main object and the items.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    // パス
    public string dataPath;

    // カメラ
    public Vector3 cameraPosition;
    public Quaternion cameraAngle;

    // 光
    public Vector3 lightAngle;

    // 速度
    public float moveSpeed;
    public float rotateSpeed;

    public bool ganmaFlag;

    // オブジェクト
    public Vector3 objPosition;
    public Vector3 objAngle;
    public Vector3 objScale;

    public bool reverseFlag; 
    public List<Vector3> vertMap;
    public List<Vector3> normalMap;
    public List<Vector2> uvMap;
    /// <summary>
    /// One SubMesh per submesh, each holding its index list, colors and texture bytes.
    /// </summary>
    public SubMesh[] subMap;
    [System.Serializable]
    public class SubMesh
    {
        public List<int> indices; 
        public Color32[] colors;
        public byte[] texByte;
    }

    // バウンス
    public float MaxX;
    public float MaxY;
    public float MaxZ;
    public float MinX;
    public float MinY;
    public float MinZ;

    // 地面
    public Vector3 groundPosition;
    public Vector3 groundAngle;
    public Vector3 groundScale;
    public bool groundFlag;
    public string groTexPath;
    public Color groColor;
    public float groU;
    public float groV;

    // 追加オブジェクト
    public AdditionalItems[] items;
    [System.Serializable]
    public class AdditionalItems
    {
        /// <summary>
        /// Each extra item keeps its own transform, mesh data, bounds, gamma flag and usersName.
        /// </summary>
        public Vector3 itemPosition;
        public Vector3 itemAngle;
        public Vector3 itemScale;
        public List<Vector3> vertMap;
        public List<Vector3> normalMap;
        public List<Vector2> uvMap;
        public SubMesh[] subMap;

        // バウンス
        public float MaxX;
        public float MaxY;
        public float MaxZ;
        public float MinX;
        public float MinY;
        public float MinZ;
        public bool ganmaFlag;
        public string usersName;
    }
}
