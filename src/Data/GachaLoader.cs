/*
 * Holds credit entries and three integer fields from serialized data; MakeDic turns the entry list
 * into a lookup keyed by definitionId, and Validate accepts any content.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BestHTTP;
using UnityEngine;
using System;

namespace Data
{
    [System.Serializable]
	public class CreditData
	{
		public string definitionId;
		public int credit;
	}

    [System.Serializable]
    public class CreditLoader : ILoader<string, CreditData>
    {
        public int hasCredit;
        public int popular;
        public int bestPrice;
        
        public List<CreditData> credits = new List<CreditData>();

        public Dictionary<string, CreditData> MakeDic()
        {
            Dictionary<string, CreditData> dic = new Dictionary<string, CreditData>();

            foreach (CreditData data in credits)
            {
                // Add throws on a repeated or null definitionId, so each entry needs a distinct,
                // non-null id.
                dic.Add(data.definitionId, data);
            }

            return dic;
        }

        public bool Validate()
        {
            return true;
        }
    }
}
