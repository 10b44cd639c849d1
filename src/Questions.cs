/*
 * Loads a question set from an XML TextAsset under Resources with XmlSerializer. The root element
 * QuestionCollection holds a Questions list of Question items. Each question keeps four answers in
 * order, plus a second set of four fields that setAnswers fills.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

[XmlRootAttribute("QuestionCollection")]
public class QuestionContainer
{
    [XmlArrayAttribute("Questions")]
    [XmlArrayItemAttribute("Question")]
    public Questions[] Questions;

    /// <summary>
    /// Returns null and logs a warning when no TextAsset with that name exists; malformed XML is
    /// not caught and surfaces from Deserialize.
    /// </summary>
    public static QuestionContainer LoadXmlFromFile(string filename)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(QuestionContainer));
        TextAsset textAsset = Resources.Load(filename) as TextAsset;
        if (textAsset != null)
        {
            using (Stream stream = new MemoryStream(textAsset.bytes))
            {
                return serializer.Deserialize(stream) as QuestionContainer;
            }
        }
        Debug.LogWarning(string.Format("Unable to load resource {0}", filename));
        return null;
    }
}

public class Questions
{
    /// <summary>
    /// The question text comes from the questionText attribute; the other public fields map to
    /// child elements named after them.
    /// </summary>
    [XmlAttribute("questionText")]
    public string Question;
    public string answerA;
    public string answerB;
    public string answerC;
    public string answerD;

    public int positionA;
    public int positionB;

    public string answerArnd;
    public string answerBrnd;
    public string answerCrnd;
    public string answerDrnd;

    /// <summary>
    /// Returns a new array in A, B, C, D order each time, so changing it does not touch the fields.
    /// </summary>
    public string[] getAnswers()
    {
        string[] answers = new string[4];

        answers[0] = answerA;
        answers[1] = answerB;
        answers[2] = answerC;
        answers[3] = answerD;

        return answers;
    }

    /// <summary>
    /// Copies the first four entries into the rnd fields and leaves answerA–D unchanged; an array
    /// of fewer than four entries throws.
    /// </summary>
    public void setAnswers(string[] answers)
    {
        answerArnd = answers[0];
        answerBrnd = answers[1];
        answerCrnd = answers[2];
        answerDrnd = answers[3];
    }
}
