// Stand-in for the Immob offer-wall ad service: it has no ad to show, so a view request is answered
// "not ready" and the score (points earned from offers) stays 0. Answers go, as the service's do, by
// message to the scene object named at InitializeImmob.
using UnityEngine;

public static class ImmobManager
{
    static string listener;
    static int score;

    public static void InitializeImmob(string adUnitId, string objectName, string adWall) { listener = objectName; }

    public static void RequestImmobView(string adWall) { Answer("ImmobViewDidReceivedAd", "0"); }

    public static void ImmobAddAdViewOntoParentView(string adWall) { }

    public static void DisplayImmobView(string adWall) { }

    public static void ImmobScoreQuery(string adUnitId, string userId, string adWall) { Answer("ImmobViewQueryScore", score + ",0"); }

    public static void ImmobScoreSubstract(int points, string adUnitId, string userId, string adWall)
    {
        bool enough = points <= score;
        if (enough) score -= points;
        Answer("ImmobViewReduceScore", (enough ? "1" : "0") + "," + score);
    }

    static void Answer(string method, string text)
    {
        GameObject receiver = listener == null ? null : GameObject.Find(listener);
        if (receiver != null) receiver.SendMessage(method, text);
    }
}
