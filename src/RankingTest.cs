/*
 * Queries the "ranking" bucket for objects whose ranking ID and rank both equal 1, and logs each
 * returned object's keys and values.
 */
using UnityEngine;
using KiiCorp.Cloud.Storage;
using System;

public class RankingTest : MonoBehaviour
{
    static KiiQueryCallback<KiiObject> pz;
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void GetRanking()
    {
        Debug.Log("GetRanking");
        int rankqingid = 1;
        int rank = 1;
        // Both clauses must match because they are joined with KiiClause.And, and at most ten
        // objects come back.
        KiiClause clause1 = KiiClause.Equals("ARMSaveKeyRankingRankingID", rankqingid);
        KiiClause clause2 = KiiClause.Equals("ARMSaveKeyRankingRank", rank);

        KiiBucket bucket = Kii.Bucket("ranking");
        KiiQuery query = new KiiQuery(KiiClause.And(clause1, clause2));
        query.Limit = 10;
        // The callback runs when the query completes; a non-null exception means failure and the
        // result list is not read.
        bucket.Query(query, delegate(KiiQueryResult<KiiObject> list, Exception e)
        {
            if (e != null)
            {
                Debug.LogError("Failed to query " + e.ToString());
            }
            else
            {
                Debug.Log("Query succeeded");
                int i = 0;
                foreach (KiiObject each in list)
                {
                    String str = String.Empty;
                    // Builds one "key : value" line per stored key, then logs the whole object as
                    // one entry.
                    foreach (String key in each.Keys())
                    {
                        str += key + " : ";
                        str += each[key] + "\n";

                    }
                    Debug.Log(str);
                    str = String.Empty;
                }
            }
        });
    }
}
