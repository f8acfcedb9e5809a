using UnityEngine;

/// <summary>
/// A row of the result panel's list showing one rescued citizen.
/// </summary>
public class PlayScene_CharacterContent : MonoBehaviour
{
    /// <summary>
    /// The citizen's look and name; the Mutation mark shows for a mutation (grade 1).
    /// </summary>
    public void Init(CharacterManager.TempCharacterOwn tempCharacterOwn)
    {
        Spine.Unity.SkeletonAnimation pSkeletonAnim = transform.Find("CharacterAnimation").GetComponent<Spine.Unity.SkeletonAnimation>();
        CharacterManager.GetInst().SetBaseCostume(pSkeletonAnim, tempCharacterOwn.m_pData);
        CharacterManager.GetInst().SetEquipItemCostume(pSkeletonAnim, tempCharacterOwn.m_pData, tempCharacterOwn.m_lEquipItem);

        transform.Find("Name").GetComponent<UILabel>().text = tempCharacterOwn.m_pData.m_strName;
        transform.Find("Mutation").gameObject.SetActive(tempCharacterOwn.m_pData.m_iGrade == 1);
    }
}
