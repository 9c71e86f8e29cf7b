using UnityEngine;

public class LevelSpriteImage : LevelImage
{
    /// <summary>
    /// base.Start runs first, and the sprite is loaded only for images that were set up.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (index == -1)
        {
            return;
        }
        Sprite sprite = null;
        // Local levels load from Resources. Any other source loads from the level's asset bundle.
        if (Profile.currentLevel.source == LevelSource.Local)
        {
            sprite = Resources.Load<Sprite>("Levels/Images/" + info.path);
        }
        else
        {
            sprite = Profile.currentLevel.assetBundle.LoadAsset<Sprite>(info.path);
        }
        spriteRenderer.sprite = sprite;
    }
}
