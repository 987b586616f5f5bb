/*
 * Holds one round's category, the answers accepted so far, the last accepted answer and the last
 * player id registered. ClearAnswers empties all but the category; GetAnswerList returns the live
 * list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Categories : MonoBehaviour
{
    private string category;
    private List<string> answers = new List<string>();
    private string lastAnswer = "";
    private uint lastPlayer;

    public void ClearAnswers()
    {
        answers.Clear();
        lastAnswer = "";
        lastPlayer = 0;
    }

    public void RegisterCategory(string newCategory)
    {
        category = newCategory;
    }

    // An empty answer or one already given this round is refused
    public bool RegisterAnswer(string answer)
    {
        string cleanAnswer = answer.Trim().ToLower();
        // Answers compare trimmed and lower-cased, so " Pizza " after "pizza" is refused, yet an
        // accepted answer is stored as typed.
        if (cleanAnswer.Length == 0 || answers.Exists(a => a.Trim().ToLower() == cleanAnswer))
        {
            return false;
        }
        answers.Add(answer);
        lastAnswer = answer;
        return true;
    }

    public void RegisterLastPlayer(uint netId)
    {
        lastPlayer = netId;
    }

    public uint GetLastPlayer()
    {
        return lastPlayer;
    }

    public string GetLastAnswer()
    {
        return lastAnswer;
    }

    public List<string> GetAnswerList()
    {
        return answers;
    }
}
