/*
 * Shows the current convention's background image and ranking button, driven by news data. Start
 * subscribes UpdateCompetition to the NewsData update event and runs it once, and OnDestroy
 * unsubscribes. A run acts only when the convention name changes: it rebuilds rankingUrl, shows
 * the button, and applies a cached or downloaded texture. An empty name hides the button.
 */
using UnityEngine;

public class Competition : MonoBehaviour {
    private MeshRenderer mr;
    private string conventionName = string.Empty;
    private GameObject rankingButton;
    /// <summary>
    /// Static so that Native.ViewRanking can read it; it stays null until a non-empty convention
    /// name has been handled.
    /// </summary>
    public static string rankingUrl { get; private set; }

    void Start() {
        NewsData._newsUpdateEvent += UpdateCompetition;
        rankingButton = GameObject.Find("ConventionRankingButton");
        UpdateCompetition();
    }

    void OnDestroy() {
        NewsData._newsUpdateEvent -= UpdateCompetition;
    }

    void UpdateCompetition() {
        if (!string.IsNullOrEmpty(NewsData.conventionName)) {
            if (conventionName != NewsData.conventionName) {
                conventionName = NewsData.conventionName;
                rankingUrl = Global.apiServer + "/events/" + conventionName;
                if (!string.IsNullOrEmpty(Native.MyName())){
                    rankingUrl += "?user=" + Native.MyName();
                }
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                if (rankingButton != null) {
                    rankingButton.SetActiveRecursively(true);
                }
                // The static cache is reused except in hour 23 of Utility.GetJSTHour, when it is
                // reused only if it was also fetched in hour 23. For example, a texture cached at
                // 10 and checked at 23 triggers a new download.
                if (competitionTexture != null && (Utility.GetJSTHour() != 23 || Utility.GetJSTHour() == textureHour)) {
                    meshRenderer.material.mainTexture = competitionTexture;
                    meshRenderer.enabled = true;
                }else{
                    // A null texture from the download leaves the renderer unchanged.
                    DownLoad.wwwDownloads.Add(new DownLoad.WWWDownloadTexture((Texture texture)=>{
                        if (texture == null){
                            return;
                        }
                        competitionTexture = texture;
                        textureHour = Utility.GetJSTHour();
                        meshRenderer.material.mainTexture = competitionTexture;
                        meshRenderer.enabled = true;
                    }, Native.GetImagesURL() + "/events/" + conventionName + "/bg.png", 20));
                }
            }
        }else{
            if (rankingButton != null) {
                rankingButton.SetActiveRecursively(false);
            }
        }

    }
    
    static Texture competitionTexture;
    static int textureHour;
}
