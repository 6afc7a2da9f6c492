/*
 * Records which save keys belong to the special-offer bucket by mapping each one to this bucket in
 * a shared key-to-bucket dictionary. GetBucketKey names the bucket, and AddKeys adds five offer
 * timing and repeat-cooldown keys after the base class's own keys.
 */
using System.Collections.Generic;

namespace DradaVia.SaveData
{
	public class BucketSpecialOffer : BucketBase { 		

		private const string BUCKET_KEY = "BUCKET_SPECIAL_OFFER";

		public const string LAST_OFFER_TIME = "last_offer_time";
		public const string REPEAT_COOLDOWN_BOOTS_AT_LAST_SHOWN = "repeat_cooldown_boots_at_last_shown";
		public const string REPEAT_COOLDOWN_SESSIONS_AT_LAST_SHOWN = "repeat_cooldown_sessions_at_last_shown";
		public const string REPEAT_COOLDOWN_LAST_SHOWN_TIME = "repeat_cooldown_last_shown_time";
		public const string REPEAT_SHOWN_COUNT = "repeat_shown_count";

		public BucketSpecialOffer() {
			
		}

		public override string GetBucketKey() {
			return BUCKET_KEY;
		}
			
		/// <summary>
		/// Dictionary.Add throws if a key is already present, so these strings must be unique
		/// across every bucket sharing the dictionary, and this must run once per dictionary.
		/// </summary>
		public override void AddKeys(Dictionary<string,BucketBase> keyBucketDict) {

			base.AddKeys (keyBucketDict);

			// for each key use keyBucketDict.Add(KEY_OF_THING, this);
			keyBucketDict.Add (LAST_OFFER_TIME, this);
			keyBucketDict.Add (REPEAT_COOLDOWN_BOOTS_AT_LAST_SHOWN, this);
			keyBucketDict.Add (REPEAT_COOLDOWN_SESSIONS_AT_LAST_SHOWN, this);
			keyBucketDict.Add (REPEAT_COOLDOWN_LAST_SHOWN_TIME, this);
			keyBucketDict.Add (REPEAT_SHOWN_COUNT, this);
		}

		public override void TransferAnyKeysToAnotherBucket() {
			base.TransferAnyKeysToAnotherBucket ();
		}
	}
}
