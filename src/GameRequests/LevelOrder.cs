/*
 * Defines a serializable server document holding the ordered level IDs, which maps the
 * ordered_level_ids key after the base mappings.
 */
using System;
using KWServer.Requests;
using System.Linq.Expressions;

namespace GameRequests
{
	[Serializable]
	public class LevelOrder : KWServer.Requests.ServerObjectDocument
	{
		public string[] orderedLevelIDs;


		public LevelOrder()
		{
		}


		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping<string[]>("ordered_level_ids", () => orderedLevelIDs);
		}
	}
}
