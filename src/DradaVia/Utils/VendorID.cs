/*
 * The id of this install on this device: made once, then kept in the device save bucket.
 */
using System;
using DradaVia.SaveData;

namespace DradaVia.Utils
{
    public static class VendorID
    {
        public static string get()
        {
            Umbrella.CoreAccess core = Umbrella.Instance.Core;
            string id = core.GetString(BucketDevice.VENDOR_ID, null);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                core.SetString(BucketDevice.VENDOR_ID, id);
                core.SaveBucketData();
            }
            return id;
        }
    }
}
