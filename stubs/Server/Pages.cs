// Stand-in for the film site's web pages on movie.douban.com: the Top 250 list, the chart of new
// films and a review page, as HTML built from the data in the shape the app's scrapers read.
using System;
using System.Linq;
using System.Text;

namespace Server
{
    public partial class SiteServer
    {
        // The indent before each line of a Top 250 film's details; the page turns it into a line break.
        static readonly string Indent = new string(' ', 28);

        Answer Page(Req r)
        {
            string path = r.Path.TrimEnd('/');
            if (path == "/top250") return Html(200, Top250(Math.Max(Int(r.Q("start"), 0), 0)));
            if (path == "/chart") return Html(200, Chart());
            Review review = site.Reviews.Find(v => "/review/" + v.Id == path);
            return review == null ? null : Html(200, ReviewPage(review));
        }

        /// <summary>25 films from place start + 1; the image is the link's first child.</summary>
        string Top250(int start)
        {
            var html = new StringBuilder(Head("豆瓣电影Top250") + "<div id=\"content\"><h1>豆瓣电影Top250</h1>\n<ol class=\"grid_view\">\n");
            for (int i = start; i < Math.Min(start + 25, 250); i++)
            {
                Film f = site.Films[i];
                string href = MovieUrl + "subject/" + f.Id + "/";
                html.Append($"""
                    <li><div class="item"><div class="pic"><em>{i + 1}</em><a href="{href}"><img alt="{f.Title}" src="{Poster(f)}"></a></div>
                    <div class="info"><div class="hd"><a href="{href}"><span class="title">{f.Title}</span></a></div>
                    <div class="bd"><p>
                    {Indent}导演: {f.Director.Replace("/", " / ")}&nbsp;&nbsp;&nbsp;主演: {f.Cast.Replace("/", " / ")}<br>
                    {Indent}{f.Date.Substring(0, 4)}&nbsp;/&nbsp;{f.Country.Replace('/', ' ')}&nbsp;/&nbsp;{f.Genre.Replace('/', ' ')}
                    </p>
                    <div class="star"><span>{f.Rating}</span><span>{f.Votes}人评价</span></div>

                    """);
                if (f.Quote != "") html.Append($"<p class=\"quote\"><span class=\"inq\">{f.Quote}</span></p>\n");
                html.Append("</div></div></div></li>\n");
            }
            return html.Append("</ol></div></body></html>").ToString();
        }

        /// <summary>
        /// The chart: a table per new film under div.indent, then two ranked lists (#listCont2,
        /// #listCont1), each a heading li and ten li whose second div holds a line break and the
        /// link, as hand-written markup often has.
        /// </summary>
        string Chart()
        {
            var html = new StringBuilder(Head("豆瓣电影排行榜") + "<div id=\"content\"><h1>豆瓣新片榜</h1>\n<div class=\"indent\">\n");
            foreach (string id in site.Chart.First(c => c[0] == "new")[2].Split(' '))
            {
                Film f = site.Film(id);
                string href = MovieUrl + "subject/" + f.Id + "/";
                string info = $"{f.Date}({f.Country.Replace("/", " / ")}) / {f.Cast.Replace("/", " / ")} / {f.Director.Replace("/", " / ")} / {f.Minutes}分钟 / {f.Genre.Replace("/", " / ")} / {f.Lang}";
                html.Append($"""
                    <table><tr><td><a class="nbg" href="{href}" title="{f.Title}"><img src="{Poster(f)}" alt="{f.Title}"></a></td>
                    <td><div class="pl2"><a href="{href}">{f.Title}</a><p class="pl">{info}</p>
                    <div class="star clearfix"><span class="allstar"></span><span class="rating_nums">{f.Rating}</span><span class="pl">({f.Votes}人评价)</span></div></div></td></tr></table>

                    """);
            }
            html.Append("</div></div>\n<div class=\"aside\">\n");
            foreach (var (list, box) in new[] { ("listCont2", "praise"), ("listCont1", "box") })
            {
                string[] row = site.Chart.First(c => c[0] == box);
                html.Append($"<div id=\"{list}\"><ul><li><span>{row[1]}</span></li>\n");
                int place = 0;
                foreach (string item in row[2].Split(' '))
                {
                    string[] parts = item.Split('=');
                    Film f = site.Film(parts[0]);
                    string gross = parts.Length > 1 ? $"<span>{parts[1]}</span>" : "";
                    html.Append($"<li><div class=\"no\">{++place}</div><div class=\"name\">\n<a href=\"{MovieUrl}subject/{f.Id}/\">{f.Title}</a></div>{gross}</li>\n");
                }
                html.Append("</ul></div>\n");
            }
            return html.Append("</div></body></html>").ToString();
        }

        /// <summary>
        /// One review page for both review pages: the spans the regex of reviews.xaml reads, the
        /// text as the first span of #link-report, and #comments with a comment-item per comment
        /// whose first span is its time.
        /// </summary>
        string ReviewPage(Review v)
        {
            Member author = site.Member(v.Author);
            Film film = site.Film(v.Film);
            var html = new StringBuilder(Head(v.Title) + $"""
                <div id="content"><h1><span property="v:summary">{v.Title}</span></h1>
                <div class="piir"><span property="v:dtreviewed" content="{v.Time}">{v.Time}</span>
                <a href="http://www.douban.com/people/{author.Uid}/"><span property="v:reviewer">{author.Name}</span></a> 评论
                <a href="{MovieUrl}subject/{film.Id}/"><span property="v:itemreviewed">{film.Title}</span></a>
                <span property="v:rating">{v.Rating}</span></div>
                <div id="link-report"><span property="v:description">{v.Text.Replace("\n", "<br/>\n")}</span></div>
                <div id="comments">

                """);
            foreach (Comment c in site.Comments.Where(c => c.Review == v.Id))
            {
                Member m = site.Member(c.Author);
                html.Append($"<div class=\"comment-item\"><span>{c.Time}</span><a href=\"http://www.douban.com/people/{m.Uid}/\">{m.Name}</a>：{c.Text}</div>\n");
            }
            return html.Append("</div></div></body></html>").ToString();
        }

        static string Head(string title)
        {
            return $"<html><head><meta charset=\"utf-8\"><title>{title}</title></head><body>\n";
        }
    }
}
