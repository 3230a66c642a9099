/*
 * A ScriptableObject asset, created from the asset menu, that holds the equipment rows as an
 * editable list. Each row's public fields are serialized into the asset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Unity.VisualScripting;
// 装备表格
[CreateAssetMenu(menuName = "ZhouYi/PackageTable", fileName = "PackageTable")]
public class PackageTable : ScriptableObject
{
    //装备的列表，从这里面随机刷新道具
    public List<PackageTableItem> DataList = new List<PackageTableItem>();
}
[System.Serializable]
public class PackageTableItem
{
    public int id;//表id
    public int type;//具体部位（武器，盔甲，头盔）
    public int star;//道具星级 影响获得它的难度
    public string name;//道具名字
    public string description;// 道具描述
    public string skillDescription;// 技能描述
    public string imagePath;//道具图片
    public int num;  //道具一次掉落数量
    public float attackBonus;//攻击力加成
    /// <summary>
    /// New rows start with 15 unless the asset sets another value.
    /// </summary>
    public int maxLevel = 15;//强化等级
}
