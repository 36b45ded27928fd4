// Stand-in for the game's score server: keeps the submitted scores in memory and answers the two pages the game asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

List<(int m_Score, string m_Name)> t_Scores = new List<(int, string)>();
WebApplication t_App = WebApplication.Create();

t_App.Run(async a_Context =>
{
    string t_Path = a_Context.Request.Path.Value ?? string.Empty;
    if (HttpMethods.IsPost(a_Context.Request.Method) && t_Path.EndsWith("/submitscore.php"))
    {
        IFormCollection t_Form = await a_Context.Request.ReadFormAsync();
        Console.WriteLine("submitted: " + string.Join(" ", t_Form.Select(a_Field => a_Field.Key + "=" + a_Field.Value)));
        int.TryParse(t_Form["score"], out int t_Score);
        int t_Rank;
        lock (t_Scores)
        {
            t_Rank = 1 + t_Scores.Count(a_Kept => a_Kept.m_Score > t_Score);
            t_Scores.Add((t_Score, t_Form["username"]));
        }
        await a_Context.Response.WriteAsync(t_Rank + "|" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
    }
    else if (HttpMethods.IsGet(a_Context.Request.Method) && t_Path.EndsWith("/gethighscores.php"))
    {
        List<(int m_Score, string m_Name)> t_Best;
        lock (t_Scores) { t_Best = t_Scores.OrderByDescending(a_Kept => a_Kept.m_Score).Take(10).ToList(); }
        await a_Context.Response.WriteAsync(string.Join("|", t_Best.Select((a_Kept, a_Index) => (a_Index + 1) + "," + a_Kept.m_Score + "," + a_Kept.m_Name)));
    }
    else
    {
        a_Context.Response.StatusCode = StatusCodes.Status404NotFound;
    }
});

t_App.Run("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080"));
