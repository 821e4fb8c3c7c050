/*
 * Buffers stat updates in memory and submits them through TG_Services.SubmitStats once a minute.
 * AddStat sums increments per name, MaxStat keeps the highest value, and each send snapshots and
 * empties both buffers. ForceSendStats sends at once and then restarts the cycle.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace BelbeRia
{
	public class TG_Stats : TG_AbstractService
	{

		private readonly int defaultIncrement = 1;

		Dictionary<string,int> statsAdd = new Dictionary<string, int>();
		Dictionary<string,int> statsMax = new Dictionary<string, int>();
		
		readonly int UPDATE_RATE_SECONDS = 60;
		
		void Start()
		{
			StartCoroutine("MonitorSendStats");
		}
		
		IEnumerator MonitorSendStats ()
		{
			while(true){
				yield return StartCoroutine(SendStats());
				yield return new WaitForSeconds(UPDATE_RATE_SECONDS);
			}
		}
		
		IEnumerator SendStats ()
		{
			if(statsAdd.Count > 0 || statsMax.Count > 0){
				
				// Copying and then clearing lets stats recorded while the request is in flight go
				// into the next batch.
				Dictionary<string,int> statsAddCopy = new Dictionary<string, int>(statsAdd);
				Dictionary<string,int> statsMaxCopy = new Dictionary<string, int>(statsMax);
				
				statsAdd.Clear();
				statsMax.Clear();
				
				
				
				
				TG_Response r = new TG_Response();
				
				yield return StartCoroutine(TG_Services.SubmitStats.Execute(statsAddCopy,statsMaxCopy,r));
			}
		}
		
		public void AddStat(string n)
		{
			AddStat (n, defaultIncrement);
		}
		
		public void AddStat(string n, int v)
		{
			if(statsAdd.ContainsKey(n)){
				statsAdd[n] = statsAdd[n] + v;
			}else{
				statsAdd.Add(n, v);
			}
		}
		
		public void MaxStat(string n, int v)
		{
			if(statsMax.ContainsKey(n)){
				// Example: MaxStat("level", 5) then MaxStat("level", 3) leaves 5.
				statsMax[n] = Mathf.Max (statsMax[n], v);
			}else{
				statsMax.Add(n,v);
			}
		}
		
		public void ForceSendStats()
		{
			StartCoroutine(ForceSendStatsCoroutine());
		}
		
		public IEnumerator ForceSendStatsCoroutine()
		{
			// Stopping by name works because MonitorSendStats is started by its string name; the
			// loop restarts afterwards, so the next timed send is a full minute away.
			StopCoroutine("MonitorSendStats");
			yield return SendStats();
			StartCoroutine("MonitorSendStats");
		}
		
		
	}
}
