using System.Collections.Generic;
using UnityEngine;

public class MonsterManager
{
    public class MonsterData
    {
        public int m_iId; //몬스터 ID
        public string m_strResName; //리소스 파일명
        public string m_strThumbnailName; //썸네일 파일명
        public int m_iGrade; //몬스터 등급
        public int m_iHp; //몬스터 체력
        public int m_iSpeed; //몬스터 이동속도
        public int m_iCollisionDamage; //몬스터 충돌 데미지
        public int m_iExp; //몬스터 처치경험치
        public string m_strShowName; //몬스터 이름
        public int m_iLongAttackMissileId; //몬스터 장거리 공격 미사일 ID
        public int m_iLongAttackDamage; //몬스터 장거리 공격 데미지
        public float m_fLongAttackDelay; //몬스터 장거리 공격 딜레이
        public int m_iPollutionDamage; //몬스터 오염수 데미지
        public bool m_isKill; //처치여부
    }

    public class MonsterSetData
    {
        public int m_iId; //몬스터 Set ID
        public int[,] m_aSet; //몬스터 셋트
    }

    public List<MonsterData> m_lMonsterDataList;
    public List<MonsterSetData> m_lMonsterSetDataList;

    private static MonsterManager m_pInst;

    //싱글톤으로 생성
    public MonsterManager()
    {
        m_lMonsterDataList = new List<MonsterData>();
        m_lMonsterSetDataList = new List<MonsterSetData>();
    }

    public static MonsterManager GetInst()
    {
        if (m_pInst == null)
        {
            m_pInst = new MonsterManager();
        }

        return m_pInst;
    }

    public void Destroy()
    {
        m_pInst = null;
    }

    public MonsterData GetMonsterData(int id)
    {
        for (int i = 0; i < m_lMonsterDataList.Count; i++)
        {
            if (m_lMonsterDataList[i].m_iId == id)
            {
                return m_lMonsterDataList[i];
            }
        }

        return null;
    }

    public MonsterSetData GetMonsterSetData(int id)
    {
        for (int i = 0; i < m_lMonsterSetDataList.Count; i++)
        {
            if (m_lMonsterSetDataList[i].m_iId == id)
            {
                return m_lMonsterSetDataList[i];
            }
        }

        return null;
    }
}
