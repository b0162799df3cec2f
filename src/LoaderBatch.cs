/*
 * Downloads a list of IDAndSrc items one at a time through the shared SystemConfigInfo.loader.
 * Load subscribes to the loader's success and error events and starts the first item. Each event
 * marks the current item done, advances the index and requests the next, until the list is
 * exhausted and the handlers are removed. Progress mixes the count of finished items with the
 * current file's own percent.
 */
using System.Collections;
using UnityEngine;

public class LoaderBatch
{
    private int			LoadIndex;
    private ArrayList	arrFiles;
    private bool		LoadOk;	
    
    public float			LoadPercent;
	public IDAndSrc		CurItem;	
    public LoaderBatch()
    {
    }
    
    public void Load(ArrayList _arr)
    {
        arrFiles = _arr;
        LoadIndex = 0;
        LoadOk = false;
        
        SystemConfigInfo.loader.OnLoadOk += LoadOneFinished;
        SystemConfigInfo.loader.OnLoadError += LoadOneError;
        
        LoadOne();
    }
    
    private void LoadOne()
    {
        // A null or empty list finishes at once.
        if (arrFiles == null || LoadIndex == arrFiles.Count)
        {
            LoadAllFinished();
            return;
        }
        CurItem = (IDAndSrc)arrFiles[LoadIndex];
        SystemConfigInfo.loader.Load(CurItem.src, CurItem.IsImage,CurItem.IsText);
    }
    
    private void LoadOneError(MyLoader e)	
	{
		// A failed file is still marked and skipped, so the batch keeps going.
		CurItem.LoadImage = true;
        LoadIndex++;
        LoadOne();
	}
    private void LoadOneFinished(MyLoader e)
    {
        // A success event only counts once the loader itself reports completion.
        if (!SystemConfigInfo.loader.IsLoadedOk())
        {
            return;
        }
		CurItem.LoadImage = true;
        LoadIndex++;
        LoadOne();
    }
    
    private void LoadAllFinished()
    {
        SystemConfigInfo.loader.OnLoadOk -= LoadOneFinished;
        SystemConfigInfo.loader.OnLoadError -= LoadOneError;
        arrFiles = null;
        LoadIndex = 0;
        LoadOk = true;
    }
    
    public bool IsLoadOk()
    {
        return LoadOk;
    }
    
    public int GetLoadPercent()
    {
        // Reports 100 before any Load and after the list is cleared.
        if (arrFiles == null)
        {
            return 100;
        }
        int		percent = 0;
        // With LoadIndex 2 of 4 files this is 0.5, giving 50 before the current file's share is
        // added.
        float		index_percent = 1f*LoadIndex/(arrFiles.Count == 0?1f:1f*arrFiles.Count);
        float		single_file_percent = SystemConfigInfo.loader.GetLoadPercent() / (arrFiles.Count == 0?1f:1f*arrFiles.Count);
        percent = (int)((index_percent + single_file_percent) * 100);
        return percent;
    }
}
