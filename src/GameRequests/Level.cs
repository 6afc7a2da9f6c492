/*
 * Defines a serializable server document for one level, which maps the client_id and level_type
 * keys to its fields on top of the base mappings.
 */
using System;
using KWServer.Requests;
using System.Linq.Expressions;

namespace GameRequests
{
	[Serializable]
	public class Level : KWServer.Requests.ServerObjectDocument
	{
		public string clientId;
		public string levelType;


		public Level()
		{
		}


		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping<string>("client_id", () => clientId);
			AddMapping<string>("level_type", () => levelType);
		}
	}
}
