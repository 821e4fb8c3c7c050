using UnityEngine;

/// <summary>
/// Builds one UIHero row per hero by cloning the template and stacking the clones downward. Each
/// row is named after its hero.
/// </summary>
public class UIHeroList : MonoBehaviour
{
    public GameObject heroTemplate;
    public Heroes heroes;

    void Start()
    {
        for( int i = 0; i < heroes.heroes.Length; i++ )
        {
            GameObject heroGO = (GameObject)GameObject.Instantiate( heroTemplate );
            heroGO.name = heroes.heroes[i].name;
            heroGO.transform.SetParent( heroTemplate.transform.parent, false );
            heroGO.transform.localPosition = heroTemplate.transform.localPosition + new Vector3( 0, i * -100, 0 );
            heroGO.GetComponent<UIHero>().SetHero( heroes.heroes[i] );
        }

        // The template is hidden only after cloning, so the clones start active.
        heroTemplate.SetActive( false );
    }
}
