using UnityEngine;

public class SetSkill : MonoBehaviour
{
    [SerializeField]
    private Skill skill;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a SkillManager on this object or a parent; otherwise the call throws.
        GetComponentInParent<SkillManager>().SetSkill(skill);
    }
}
