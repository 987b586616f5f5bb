/*
 * Shows each new rule in the next numbered text slot of the rules window. The first rule goes to
 * child "KingRules1" as "Rule 1: ...".
 */
using UnityEngine;
using UnityEngine.UI;

public class KingRuleManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _kingRulesWindow;

    public int ruleCount = 0;

    public void SetNewRule(string newRule)
    {
        Debug.Log("Setting new rule");
        ruleCount++;

        // Needs a child named KingRules plus the new count with a Text component.
        _kingRulesWindow.transform.Find("KingRules" + ruleCount).GetComponent<Text>().text = "Rule " + ruleCount + ": " + newRule;
    }
}
