/*
 * Two serializable classes each pair a post body with a user id; Post keeps its fields private,
 * while JaltevelPost exposes public data and user_id fields.
 */
using UnityEngine;

[System.Serializable]
public class Post
{
    string title;
    string body;
    int userId;
    public Post(string title, string body, int userId)
    {
        this.title = title;
        this.body = body;
        this.userId = userId;
    }
}
[System.Serializable]
public class JaltevelPost
{
    public string data;
    public string user_id;
    public JaltevelPost(string body, string userId)
    {
        data = body;
        user_id = userId;
    }
}
