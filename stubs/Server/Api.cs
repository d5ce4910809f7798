// Stand-in for the film site's web service: api.douban.com, answered as Atom XML (with the db, gd
// and opensearch namespaces) from the data and the request; writes change the data for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Server
{
    public partial class SiteServer
    {
        const string ApiUrl = "http://api.douban.com/", MovieUrl = "http://movie.douban.com/";
        static readonly XNamespace A = "http://www.w3.org/2005/Atom", Db = "http://www.douban.com/xmlns/",
            Gd = "http://schemas.google.com/g/2005", Os = "http://a9.com/-/spec/opensearchrss/1.0/";
        static readonly Answer Unauthorized = Text(401, "need_permission");

        Answer Api(Req r)
        {
            string[] p = r.Path.Trim('/').Split('/');
            string id = p.Length > 1 ? p[1] : null, q = r.Q("q");
            Member me = r.User == null ? null : site.Member(r.User);
            switch (p[0])
            {
                case "people":
                    if (id == null)
                        return Feed("搜索 " + q, site.Members.Where(m => Has(m.Name, q) || Has(m.Uid, q)), r, Person);
                    Member who = id == "@me" ? me : site.Member(id);
                    if (who == null) return id == "@me" ? Unauthorized : null;
                    if (p.Length == 2) return Xml(Person(who));
                    switch (p[2])
                    {
                        case "contacts":
                            return Feed(who.Name + "关注的人", who.Contacts.Select(site.Member).Where(m => m != null), r, Person);
                        case "collection":
                            string status = r.Q("status");
                            return Feed(who.Name + "的收藏", site.Marks.Where(k => k.User == who.Id && (status == null || k.Status == status)), r, MarkEntry);
                        case "notes":
                            return Feed(who.Name + "的日记", site.Notes.Where(n => n.User == who.Id && (!n.Private || who == me)), r, NoteEntry);
                        case "miniblog":
                            return Feed(who.Name + "的广播", site.Sayings.Where(s => s.User == who.Id), r, SayingEntry);
                    }
                    return null;
                case "movie":
                    if (id == "subjects")
                        return Feed("搜索 " + q, site.Films.Where(f => Has(f.Title, q) || Has(f.Aka, q)), r, f => Subject(A + "entry", f, MarkOf(me, f), true));
                    Film film = id == "subject" && p.Length > 2 ? site.Film(p[2]) : null;
                    if (film == null) return null;
                    if (p.Length == 3) return Xml(Subject(A + "entry", film, MarkOf(me, film), true));
                    if (p[3] == "reviews") return Feed(film.Title + "的评论", site.Reviews.Where(v => v.Film == film.Id), r, ReviewEntry);
                    return null;
                case "collection":
                    return Collection(r, me, id);
                case "notes":
                case "note":
                    return Notes(r, me, id);
                case "doumail":
                    return Doumail(r, me, id);
                case "miniblog":
                    if (id != "saying" || r.Method != "POST") return null;
                    if (me == null) return Unauthorized;
                    var saying = new Saying { Id = Site.NextId(site.Sayings.Select(s => s.Id)), User = me.Id, Time = Site.Now(), Text = Tag(r.Body, "content") ?? "" };
                    site.Sayings.Insert(0, saying);
                    return Xml(SayingEntry(saying), 201);
            }
            return null;
        }

        /// <summary>GET /collection/{id}; POST /collection marks a film, PUT /collection/{id} changes a mark.</summary>
        Answer Collection(Req r, Member me, string id)
        {
            Mark mark = site.Marks.Find(k => k.Id == id);
            if (r.Method == "GET") return mark == null ? null : Xml(MarkEntry(mark));
            if (me == null) return Unauthorized;
            if (r.Method == "POST")
            {
                Film film = site.Film(Find(r.Body, @"subject\D*?(\d+)"));
                if (film == null) return Text(400, "no such subject");
                mark = MarkOf(me, film);
                if (mark == null)
                {
                    mark = new Mark { Id = Site.NextId(site.Marks.Select(k => k.Id)), User = me.Id, Film = film.Id };
                    site.Marks.Insert(0, mark);
                }
            }
            else if (mark == null || mark.User != me.Id) return null;
            string status = Find(r.Body, @"<(?:\w+:)?status\b[^>]*>\s*(\w+)");
            mark.Status = status == "1" ? "watched" : status == "2" ? "wish" : status == "3" ? "watching" : status ?? mark.Status ?? "watched";
            mark.Rating = Find(r.Body, @"<(?:\w+:)?rating\b[^>]*\bvalue=""(\d+)""") ?? "0";
            mark.Tags = Regex.Matches(r.Body, @"<(?:\w+:)?tag\b[^>]*\bname=""([^""]*)""").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
            mark.Comment = Tag(r.Body, "content") ?? "";
            mark.Time = Site.Now();
            return Xml(MarkEntry(mark), r.Method == "POST" ? 201 : 202);
        }

        /// <summary>GET and DELETE /note/{id}; POST /notes writes one for the signed-in member.</summary>
        Answer Notes(Req r, Member me, string id)
        {
            if (r.Method == "POST")
            {
                if (me == null) return Unauthorized;
                var added = new Note
                {
                    Id = Site.NextId(site.Notes.Select(n => n.Id)), User = me.Id, Time = Site.Now(),
                    Title = Tag(r.Body, "title") ?? "", Content = Tag(r.Body, "content") ?? "",
                    Private = Attribute(r.Body, "privacy") == "private", CanReply = Attribute(r.Body, "can_reply") == "yes"
                };
                site.Notes.Insert(0, added);
                return Xml(NoteEntry(added), 201);
            }
            Note note = site.Notes.Find(n => n.Id == id);
            if (note == null) return null;
            bool mine = me != null && note.User == me.Id;
            if (r.Method == "DELETE")
            {
                if (!mine) return me == null ? Unauthorized : Text(403, "not yours");
                site.Notes.Remove(note);
                return Text(200, "");
            }
            return note.Private && !mine ? Text(403, "private") : Xml(NoteEntry(note));
        }

        /// <summary>
        /// The signed-in member's mail: inbox, outbox, one mail (reading marks it read), DELETE,
        /// and POST, whose db:entity receiver names the receiver by its uri.
        /// </summary>
        Answer Doumail(Req r, Member me, string id)
        {
            if (me == null) return Unauthorized;
            if (r.Method == "POST")
            {
                string title = Attribute(r.Body, "title"), uri = Tag(r.Body, "uri");
                Member to = site.Members.Find(m => ApiUrl + "people/" + m.Id == uri);
                if (to == null) return Text(400, "no such receiver");
                var sent = new Mail { Id = Site.NextId(site.Mails.Select(m => m.Id)), From = me.Id, To = to.Id, Time = Site.Now(), Unread = true, Title = title, Content = Attribute(r.Body, "content") ?? "" };
                site.Mails.Insert(0, sent);
                return Xml(MailEntry(sent, true), 201);
            }
            if (id == "inbox") return Feed(me.Name + "的收件箱", site.Mails.Where(m => m.To == me.Id), r, m => MailEntry(m, false));
            if (id == "outbox") return Feed(me.Name + "的发件箱", site.Mails.Where(m => m.From == me.Id), r, m => MailEntry(m, false));
            Mail mail = site.Mails.Find(m => m.Id == id && (m.To == me.Id || m.From == me.Id));
            if (mail == null) return null;
            if (r.Method == "DELETE")
            {
                site.Mails.Remove(mail);
                return Text(200, "");
            }
            if (mail.To == me.Id) mail.Unread = false;
            return Xml(MailEntry(mail, true));
        }

        Mark MarkOf(Member me, Film film)
        {
            return me == null ? null : site.Marks.Find(k => k.User == me.Id && k.Film == film.Id);
        }

        XElement Person(Member m)
        {
            return new XElement(A + "entry",
                new XElement(A + "id", ApiUrl + "people/" + m.Id),
                new XElement(A + "title", m.Name),
                Link(ApiUrl + "people/" + m.Id, "self"),
                Link("http://www.douban.com/people/" + m.Uid + "/", "alternate"),
                Link(Icon(m.Id), "icon"),
                new XElement(A + "content", m.Intro),
                new XElement(Db + "location", new XAttribute("id", m.LocId), m.Loc),
                new XElement(Db + "signature", m.Sign),
                new XElement(Db + "uid", m.Uid),
                new XElement(A + "uri", ApiUrl + "people/" + m.Id));
        }

        /// <summary>An author (or db:entity) element: icon link, name and uri, no self link.</summary>
        XElement Who(XName name, string id)
        {
            return new XElement(name, Link(Icon(id), "icon"), new XElement(A + "name", site.Member(id).Name), new XElement(A + "uri", ApiUrl + "people/" + id));
        }

        /// <summary>
        /// A film as an entry, or as the db:subject of a mark (full = false: no summary and no
        /// rating, so a mark's own gd:rating is the only one in its entry).
        /// </summary>
        XElement Subject(XName name, Film f, Mark mark, bool full)
        {
            var e = new XElement(name, new XElement(A + "id", ApiUrl + "movie/subject/" + f.Id), new XElement(A + "title", f.Title));
            if (full && f.Summary != "") e.Add(new XElement(A + "summary", f.Summary));
            e.Add(Link(ApiUrl + "movie/subject/" + f.Id, "self"), Link(MovieUrl + "subject/" + f.Id + "/", "alternate"), Link(Poster(f), "image"));
            if (mark != null) e.Add(Link(ApiUrl + "collection/" + mark.Id, "collection"));
            foreach (var (key, values) in new[] { ("director", f.Director), ("writer", f.Writer), ("cast", f.Cast), ("pubdate", f.Date), ("country", f.Country),
                ("language", f.Lang), ("aka", f.Aka), ("movie_type", f.Genre), ("movie_duration", f.Minutes + "分钟") })
                foreach (string value in values.Split('/', StringSplitOptions.RemoveEmptyEntries))
                    e.Add(new XElement(Db + "attribute", new XAttribute("name", key), value));
            if (full) e.Add(new XElement(Gd + "rating", new XAttribute("min", 0), new XAttribute("max", 10), new XAttribute("numRaters", f.Votes), new XAttribute("average", f.Rating)));
            return e;
        }

        XElement MarkEntry(Mark k)
        {
            Film f = site.Film(k.Film);
            var e = new XElement(A + "entry", new XElement(A + "id", ApiUrl + "collection/" + k.Id), new XElement(A + "title", f.Title),
                Who(A + "author", k.User), new XElement(A + "updated", AtomTime(k.Time)));
            if (k.Comment != "") e.Add(new XElement(A + "summary", k.Comment));
            e.Add(Link(ApiUrl + "collection/" + k.Id, "self"), new XElement(Db + "status", k.Status));
            e.Add(k.Tags.Select(t => new XElement(Db + "tag", new XAttribute("name", t))));
            if (k.Rating != "0") e.Add(new XElement(Gd + "rating", new XAttribute("min", 1), new XAttribute("max", 5), new XAttribute("value", k.Rating)));
            e.Add(Subject(Db + "subject", f, k, false));
            return e;
        }

        XElement ReviewEntry(Review v)
        {
            return new XElement(A + "entry", new XElement(A + "id", ApiUrl + "review/" + v.Id), new XElement(A + "title", v.Title),
                Who(A + "author", v.Author), new XElement(A + "published", AtomTime(v.Time)), new XElement(A + "summary", Cut(v.Text)),
                Link(ApiUrl + "review/" + v.Id, "self"), Link(MovieUrl + "review/" + v.Id + "/", "alternate"),
                new XElement(Gd + "rating", new XAttribute("min", 1), new XAttribute("max", 5), new XAttribute("value", v.Rating)));
        }

        XElement NoteEntry(Note n)
        {
            var e = new XElement(A + "entry", new XElement(A + "id", ApiUrl + "note/" + n.Id), new XElement(A + "title", n.Title),
                Who(A + "author", n.User), new XElement(A + "published", AtomTime(n.Time)),
                Link(ApiUrl + "note/" + n.Id, "self"), Link("http://www.douban.com/note/" + n.Id + "/", "alternate"),
                new XElement(A + "summary", Cut(n.Content)), new XElement(A + "content", n.Content.Replace("\n", "<br>")));
            if (n.Private) e.Add(new XElement(Db + "attribute", new XAttribute("name", "privacy"), "private"));
            if (n.CanReply) e.Add(new XElement(Db + "attribute", new XAttribute("name", "can_reply"), "yes"));
            return e;
        }

        /// <summary>A mail: author is the sender, db:entity the receiver; full adds its content.</summary>
        XElement MailEntry(Mail m, bool full)
        {
            XElement receiver = Who(Db + "entity", m.To);
            receiver.Add(new XAttribute("name", "receiver"));
            var e = new XElement(A + "entry", new XElement(A + "id", ApiUrl + "doumail/" + m.Id), new XElement(A + "title", m.Title),
                Who(A + "author", m.From), receiver, new XElement(A + "published", AtomTime(m.Time)), Link(ApiUrl + "doumail/" + m.Id, "self"));
            if (full) e.Add(new XElement(A + "content", m.Content));
            e.Add(new XElement(Db + "attribute", new XAttribute("name", "unread"), m.Unread ? "true" : "false"));
            return e;
        }

        XElement SayingEntry(Saying s)
        {
            return new XElement(A + "entry", new XElement(A + "id", ApiUrl + "miniblog/" + s.Id), new XElement(A + "title", s.Text),
                Who(A + "author", s.User), new XElement(A + "published", AtomTime(s.Time)), new XElement(A + "content", s.Text));
        }

        /// <summary>One page of a list: start-index is 1-based, totalResults the whole count.</summary>
        static Answer Feed<T>(string title, IEnumerable<T> items, Req r, Func<T, XElement> entry)
        {
            List<T> all = items.ToList();
            int start = Int(r.Q("start-index"), 1), max = Int(r.Q("max-results"), 10);
            return Xml(new XElement(A + "feed", new XElement(A + "title", title),
                new XElement(Os + "startIndex", start), new XElement(Os + "totalResults", all.Count), new XElement(Os + "itemsPerPage", max),
                all.Skip(start - 1).Take(max).Select(entry)));
        }

        static Answer Xml(XElement root, int status = 200)
        {
            root.SetAttributeValue(XNamespace.Xmlns + "db", Db.NamespaceName);
            root.SetAttributeValue(XNamespace.Xmlns + "gd", Gd.NamespaceName);
            root.SetAttributeValue(XNamespace.Xmlns + "opensearch", Os.NamespaceName);
            return new Answer(status, "application/atom+xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + root);
        }

        static XElement Link(string href, string rel)
        {
            return new XElement(A + "link", new XAttribute("href", href), new XAttribute("rel", rel));
        }

        /// <summary>Icon addresses: the pages insert "l" at index 29 for the large one.</summary>
        static string Icon(string id)
        {
            return "http://img3.douban.com/icon/u" + id + "-1.jpg";
        }

        static string Poster(Film f)
        {
            return "http://img3.douban.com/mpic/s" + f.Id + ".jpg";
        }

        static string AtomTime(string time)
        {
            return time.Replace(' ', 'T') + ":00+08:00";
        }

        static string Cut(string text)
        {
            text = text.Replace("\n", " ");
            return text.Length > 60 ? text.Substring(0, 60) + "..." : text;
        }

        static bool Has(string text, string q)
        {
            return !string.IsNullOrEmpty(q) && text.Contains(q, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The first group of a pattern in a posted body, or null.</summary>
        static string Find(string body, string pattern)
        {
            Match m = Regex.Match(body, pattern, RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>An element's text by local name, whatever its prefix or namespace.</summary>
        static string Tag(string body, string name)
        {
            return Find(body, "<(?:\\w+:)?" + name + "\\b[^>]*>(.*?)</(?:\\w+:)?" + name + ">");
        }

        /// <summary>The text of &lt;db:attribute name="..."&gt;, declared or not.</summary>
        static string Attribute(string body, string name)
        {
            return Find(body, "\\bname=\"" + name + "\"[^>]*>([^<]*)<");
        }
    }
}
