/*
 * Holds a level's path, supplied by the caller, and its images parsed in order from the ims array
 * of the given JSON.
 */
using UnityEngine;
using SimpleJSON;

public class LevelInfo {
  public string path;
  public ImageInfo[] images;
  
  public LevelInfo(string path, JSONNode jsonNode) {
    this.path = path;
    images = new ImageInfo[jsonNode["ims"].Count];
    for (int i = 0; i < jsonNode["ims"].Count; i ++) {
      ImageInfo image = new ImageInfo(jsonNode["ims"][i]);
      images[i] = image;
    }
  }
}
