/// <summary>
/// Holds a selected chapter and node index; CleanInfo resets both to -1, and any negative value
/// means nothing is held.
/// </summary>
public class StoryModelLevelPageInfo{

	//章节大关卡
	public int levelChapter;
	//章节小关卡，显示在右侧列表中
	public int levelNodeIndex;


	public StoryModelLevelPageInfo()
	{
		CleanInfo();
	}


	private bool IsHaveInfo()
	{
		if( levelChapter < 0 || levelNodeIndex < 0 )
			return false;
		else
			return true;
	}

	public void CleanInfo()
	{
		levelChapter = -1;
		levelNodeIndex = -1;
		
	}
	

}
