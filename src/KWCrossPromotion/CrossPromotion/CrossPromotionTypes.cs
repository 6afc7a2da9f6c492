namespace KWCrossPromotion.CrossPromotion
{
	//Tried Enum or Const type variables but I couldn't get it to work with a dictionary
	public static class CrossPromotionTypes
	{
		public static string AMBIENT = "Ambient";
		public static string INTERSTITIAL = "Interstitial";
		public static string BANNER = "Banner";
		public static string BOOT_INTERS = "Boot";
		public static string FEATURED = "Feature";
		public static string SETTINGS = "Settings Popup";
	}
}
