using UnityEngine;
using UnityEngine.UI;

public class WaitingWindow : CenterWindow {

  [Space]
  public Text message;

  /// <summary>
  /// Dims the background to 0.8 alpha before base Start runs.
  /// </summary>
  protected override void Start() {
    Image bg = background.GetComponent<Image>();
    Color color = bg.color;
    color.a = 0.8f;
    bg.color = color;
    base.Start();
  }

}
