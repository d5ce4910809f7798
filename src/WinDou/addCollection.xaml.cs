using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using WinDou.OAuth;
using RestSharp;

namespace WinDou.WinDou
{
    public partial class addCollection : PhoneApplicationPage
    {
        // status codes are 1 = watched, 2 = wish and 3 = watching, as MovieDetail sends them.
        string[] statusName = { "看过", "想看", "在看" };
        string[] statusValue = { "watched", "wish", "watching" };
        string mark = "";
        string status = "";
        string rate = "";
        string movieID = "";
        string collectionID = "";
        public addCollection()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // mark=0 is a new mark and brings only status and movieID; mark=1 changes a mark and
            // also brings collectionID, tags, content and rate to fill the page.
            mark = NavigationContext.QueryString["mark"];
            status = NavigationContext.QueryString["status"];
            movieID = NavigationContext.QueryString["movieID"];
            if (mark == "1")
            {
                PageTitle.Text = "修改标记";
                collectionID = NavigationContext.QueryString["collectionID"];
                rate = NavigationContext.QueryString["rate"];
                tagsTextBox.Text = NavigationContext.QueryString["tags"].Trim();
                contentTextBox.Text = NavigationContext.QueryString["content"];
            }
            showMark();
        }

        private void showMark()
        {
            // An empty or unknown status shows nothing; rate "" shows no stars.
            int n = Array.IndexOf(new[] { "1", "2", "3" }, status);
            statusTextBlock.Text = n >= 0 ? statusName[n] : "";
            int stars = rate == "" ? 0 : Convert.ToInt32(rate);
            rating.Text = stars == 0 ? "" : new string('★', stars) + new string('☆', 5 - stars);
        }

        private void statusButton_Click(object sender, RoutedEventArgs e)
        {
            // The caption tapped, 看过, 想看 or 在看, gives the code 1, 2 or 3.
            status = (Array.IndexOf(statusName, ((Button)sender).Content) + 1).ToString();
            showMark();
        }

        private void star_Click(object sender, RoutedEventArgs e)
        {
            rate = (string)((Button)sender).Content;
            showMark();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            XNamespace aw = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace gd = "http://schemas.google.com/g/2005";
            // The entry names the film in db:subject; tags are split on spaces, one db:tag each,
            // and gd:rating is left out while no star is chosen.
            XElement entry = new XElement(aw + "entry", new XAttribute(XNamespace.Xmlns + "db", db), new XAttribute(XNamespace.Xmlns + "gd", gd),
                new XElement(db + "status", statusValue[Convert.ToInt32(status) - 1]),
                tagsTextBox.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => new XElement(db + "tag", new XAttribute("name", t))),
                new XElement(aw + "content", contentTextBox.Text),
                new XElement(db + "subject", new XElement(aw + "id", "http://api.douban.com/movie/subject/" + movieID)));
            if (rate != "")
            {
                entry.Add(new XElement(gd + "rating", new XAttribute("value", rate)));
            }
            addMark(entry.ToString());
        }

        private void addMark(string data)
        {
            // A new mark is POSTed to /collection, a change is PUT to /collection/{collectionID};
            // the signed URL and method must be the ones of the request.
            string URI = mark == "1" ? "/collection/" + collectionID : "/collection";
            Method method = mark == "1" ? Method.PUT : Method.POST;
            OAuthHeader oauth = new OAuthHeader("http://api.douban.com" + URI, method.ToString());
            RestClient client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest(URI, method);
            request.AddHeader("Authorization", oauth.getHeader());
            request.AddParameter("application/atom+xml", data, ParameterType.RequestBody);
            client.ExecuteAsync(request, response =>
            {
                markXML(response.Content);
            });
        }

        private void markXML(string XMLfile)
        {
            // The answer is the mark's entry; the digits of its id are the collectionID that
            // MovieDetail shows. add=1 makes MovieDetail drop this page and the detail before it
            // from the back stack.
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace aw = "http://www.w3.org/2005/Atom";
            string id = new string(xdoc.Root.Element(aw + "id").Value.Where(char.IsDigit).ToArray());
            NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + id + "&add=1", UriKind.Relative));
        }
    }
}
