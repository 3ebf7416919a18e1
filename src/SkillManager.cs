/*
 * Runs one of three timed abilities chosen by the skill field, which SetSkill can replace.
 * PublishSkill starts a coroutine for the current skill. Ninja dissolves the body's skinned meshes
 * and hides the power label for three seconds. Clon copies a child model, animates it, and
 * dissolves it after three seconds. Faster sets move speed to 2 for five seconds. Each effect
 * undoes itself after its wait.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillManager : MonoBehaviour
{
    [SerializeField]
    private Skill skill;

    [SerializeField]
    private GameObject body;

    private List<Material> originalMaterials = new List<Material>();
    /// <summary>
    /// Filled by StartNinja and reused by RestoreNinja, so both act on the same renderers.
    /// </summary>
    private List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();

    // Start is called before the first frame update
    void Start()
    {

    }


    public void PublishSkill()
    {
        switch (skill)
        {
            case Skill.Ninja:
                StartCoroutine(Skill_Ninja());
                break;
            case Skill.Clon:
                StartCoroutine(Skill_Clon());
                break;
            case Skill.Faster:
                StartCoroutine(Skill_Faster());
                break;
            default:
                break;
        }
    }

    public void SetSkill(Skill skill)
    {
        this.skill = skill;
    }

    #region Ninja

    IEnumerator Skill_Ninja()
    {
        StartNinja();
        yield return new WaitForSeconds(3f);
        RestoreNinja();
    }

    void StartNinja()
    {
        originalMaterials.Clear();
        renderers.Clear();
        // Collected from body on each start, so meshes added since the last use are included.
        renderers.AddRange(body.GetComponentsInChildren<SkinnedMeshRenderer>());
        foreach (var renderer in renderers)
        {
            // Reading renderer.material gives this renderer its own material instance, so the fade
            // does not change other objects sharing the asset.
            renderer.material.DOFloat(1, "_Dissolve", 1.0f);
        }

        GetComponent<PlayerValue>().T_Power.gameObject.SetActive(false);

    }



    void RestoreNinja()
    {
        foreach (var renderer in renderers)
        {
            renderer.material.DOFloat(0, "_Dissolve", 1.0f);
        }

        GetComponent<PlayerValue>().T_Power.gameObject.SetActive(true);
    }
    #endregion

    #region Clon

    IEnumerator Skill_Clon()
    {
        // Copies the first child of this object's first child, which must carry an Animator; the
        // copy's animator is switched on and given Vertical 1.
        GameObject clon = Instantiate(transform.GetChild(0).GetChild(0).gameObject);
        clon.transform.position = body.transform.position;
        clon.transform.rotation = body.transform.rotation;
        Animator animator= clon.GetComponent<Animator>();
        animator.enabled = true;
        animator.SetFloat("Vertical", 1f);
        yield return new WaitForSeconds(3f);

        List<SkinnedMeshRenderer> clonRenderer = new List<SkinnedMeshRenderer>();
        clonRenderer.AddRange(clon.GetComponentsInChildren<SkinnedMeshRenderer>());
        foreach (var renderer in clonRenderer)
        {
            renderer.material.DOFloat(1, "_Dissolve", 1.0f);
        }

        // Destroyed four seconds after the fade starts, leaving time for the one-second dissolve
        // to finish.
        Destroy(clon,4);
    }
    #endregion

    #region Faster
    IEnumerator Skill_Faster()
    {
        StartFaster();
        yield return new WaitForSeconds(5f);
        RestoreFaster();
    }

    void StartFaster()
    {
        Debug.Log("faster");
        GetComponent<PlayerMovement>().SetMoveSpeed(2);
    }

    void RestoreFaster()
    {
        GetComponent<PlayerMovement>().SetMoveSpeed(1);
    }
    #endregion
}
