// Stand-in for the film site's web service (www.douban.com, api.douban.com, movie.douban.com):
// its data, read from site.txt (embedded) and changed in memory by the writes of a run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Server
{
    class Member { public string Id, Uid, Name, LocId, Loc, Sign, Intro; public List<string> Contacts; }

    class Film { public string Id, Title, Aka, Date, Country, Lang, Genre, Minutes, Director, Writer, Cast, Rating, Votes, Quote, Summary; }

    class Review { public string Id, Film, Author, Rating, Time, Title, Text; }

    class Comment { public string Review, Author, Time, Text; }

    class Mark { public string Id, User, Film, Status, Rating, Time, Comment; public List<string> Tags; }

    class Note { public string Id, User, Time, Title, Content; public bool Private, CanReply; }

    class Mail { public string Id, From, To, Time, Title, Content; public bool Unread; }

    class Saying { public string Id, User, Time, Text; }

    class Site
    {
        public string Me;
        public List<Member> Members;
        public List<Film> Films;
        public List<string[]> Chart;
        public List<Review> Reviews;
        public List<Comment> Comments;
        public List<Mark> Marks;
        public List<Note> Notes;
        public List<Mail> Mails;
        public List<Saying> Sayings;

        /// <summary>
        /// Reads the data file: "== name" starts a section, "#" a comment, and each other line
        /// is a row of fields split by "|", where "\n" stands for a line break.
        /// </summary>
        public static Site Load()
        {
            var rows = new Dictionary<string, List<string[]>>();
            List<string[]> section = null;
            using (var reader = new StreamReader(typeof(Site).Assembly.GetManifestResourceStream("site.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith("== ")) rows[line.Substring(3)] = section = new List<string[]>();
                    else if (line != "" && !line.StartsWith("#")) section.Add(line.Replace("\\n", "\n").Split('|'));
                }
            }
            return new Site
            {
                Me = rows["me"][0][0],
                Members = rows["members"].Select(f => new Member { Id = f[0], Uid = f[1], Name = f[2], LocId = f[3], Loc = f[4], Sign = f[5], Intro = f[6], Contacts = Words(f[7]) }).ToList(),
                Films = rows["films"].Select(f => new Film { Id = f[0], Title = f[1], Aka = f[2], Date = f[3], Country = f[4], Lang = f[5], Genre = f[6], Minutes = f[7], Director = f[8], Writer = f[9], Cast = f[10], Rating = f[11], Votes = f[12], Quote = f[13], Summary = f[14] }).ToList(),
                Chart = rows["chart"],
                Reviews = rows["reviews"].Select(f => new Review { Id = f[0], Film = f[1], Author = f[2], Rating = f[3], Time = f[4], Title = f[5], Text = f[6] }).ToList(),
                Comments = rows["comments"].Select(f => new Comment { Review = f[0], Author = f[1], Time = f[2], Text = f[3] }).ToList(),
                Marks = rows["marks"].Select(f => new Mark { Id = f[0], User = f[1], Film = f[2], Status = f[3], Rating = f[4], Time = f[5], Tags = Words(f[6]), Comment = f[7] }).ToList(),
                Notes = rows["notes"].Select(f => new Note { Id = f[0], User = f[1], Time = f[2], Private = f[3].Contains('p'), CanReply = f[3].Contains('r'), Title = f[4], Content = f[5] }).ToList(),
                Mails = rows["mail"].Select(f => new Mail { Id = f[0], From = f[1], To = f[2], Time = f[3], Unread = f[4] == "1", Title = f[5], Content = f[6] }).ToList(),
                Sayings = rows["sayings"].Select(f => new Saying { Id = f[0], User = f[1], Time = f[2], Text = f[3] }).ToList(),
            };
        }

        static List<string> Words(string s)
        {
            return s.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>A member by number or by uid ("@me" is resolved by the caller).</summary>
        public Member Member(string id)
        {
            return Members.Find(m => m.Id == id || m.Uid == id);
        }

        public Film Film(string id)
        {
            return Films.Find(f => f.Id == id);
        }

        /// <summary>The next free number after the largest id of a list.</summary>
        public static string NextId(IEnumerable<string> ids)
        {
            return (ids.Select(long.Parse).DefaultIfEmpty(0).Max() + 1).ToString();
        }

        /// <summary>Now, in the data's time format.</summary>
        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        }
    }
}
