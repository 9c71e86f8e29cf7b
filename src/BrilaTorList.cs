/*
 * Shows BrilaTor's game entries. If the data is already loaded it builds the items at once;
 * otherwise it shows a loading indicator, subscribes to the load events and starts a load. On
 * success it unsubscribes, hides the indicator, calls BrilaTor.SetShown and builds the items. On
 * error it shows an error panel whose retry button starts another load, with the subscriptions
 * still in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one AWGameItem per entry in BrilaTor.descriptions by cloning a hidden template under the
/// same parent.
/// </summary>
public class BrilaTorList : MonoBehaviour {
  public GameObject loadingIndicator;
  public GameObject loadingError;
  [Space]
  public GameObject itemSource;
  [HideInInspector]
  public List<AWGameItem> items;

  void Start() {
    loadingError.SetActive(false);
    itemSource.SetActive(false);
    if (BrilaTor.isLoaded) CreateItems();
    else {
      loadingIndicator.SetActive(true);
      BrilaTor.OnLoadComplete += OnLoadResult;
      BrilaTor.OnLoadError += OnLoadError;
      BrilaTor.Load();
    }
    OnLanguageChange();
    Localizing.OnLanguageChange += OnLanguageChange;
  }

  void OnDestroy() {
    BrilaTor.OnLoadComplete -= OnLoadResult;
    BrilaTor.OnLoadError -= OnLoadError;
    Localizing.OnLanguageChange -= OnLanguageChange;
  }

  void OnLanguageChange() {
  }

  public void OnTryAgainButtonClick() {
    loadingIndicator.SetActive(true);
    loadingError.SetActive(false);
    BrilaTor.Load();
  }

  void OnLoadError() {
    loadingIndicator.SetActive(false);
    loadingError.SetActive(true);
  }

  void OnLoadResult() {
    // After this, later load events no longer reach this list.
    BrilaTor.OnLoadComplete -= OnLoadResult;
    BrilaTor.OnLoadError -= OnLoadError;
    loadingIndicator.SetActive(false);
    BrilaTor.SetShown();
    CreateItems();
  }

  void CreateItems() {
    // Clones of an inactive template start inactive until they are parented and activated below.
    itemSource.SetActive(false);
    items = new List<AWGameItem>();
    for (int i = 0; i < BrilaTor.descriptions.Count; i ++) {
      GameObject go = Object.Instantiate(itemSource);
      go.name = "Item" + i;
      // Passing false keeps the template's local layout values instead of preserving a world
      // position.
      go.transform.SetParent(itemSource.transform.parent, false);
      // A clone's Start runs after this method returns, so the gameDescription assigned below is
      // already set when AWGameItem.Start checks it.
      go.SetActive(true);
      AWGameItem item = go.GetComponent<AWGameItem>();
      item.gameDescription = BrilaTor.descriptions[i];
      items.Add(item);
    }
  }
}
