using UnityEngine;

/// <summary>
/// This is a events class to manage all the actions
/// during the asset manager process.
/// </summary>
public static class AssetManagerEvents
{
   public static System.Action OnFinishedLoadingAllRequiredAssets;
   public static System.Action OnFinishedLoadingAndSync;
   public static System.Action OnLanguageSelected;

   /// <summary>
   /// Each raiser checks for null, so firing with no subscribers does nothing.
   /// </summary>
   public static void FinishedLoadingAllRequiredAssets()
   {
        if (OnFinishedLoadingAllRequiredAssets != null)
            OnFinishedLoadingAllRequiredAssets();
   }

   public static void FinishedLoadingAndSync()
   {
        if (OnFinishedLoadingAndSync != null)
            OnFinishedLoadingAndSync();
   }

    public static void LanguageSelected()
    {
        if (OnLanguageSelected != null)
            OnLanguageSelected();
    }

}
