/*
 * Saves a web image as a JPEG in the application's isolated storage and reads it back later. Both
 * public methods first put a file name built from the cache symbol and the URL's last path segment
 * into the shared urlFileName field. cacheImageUrl starts a download, and once the image opens the
 * handler writes it under that name. tryGetImageUrl returns the stored copy when the file exists,
 * and otherwise a bitmap that loads straight from the URL.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace WinDou.Model {
        public class SingleImageCacher {

                string urlFileName;

                /// <summary>
                /// Reads urlFileName when the event fires, so the name is whatever the most recent
                /// cacheImageUrl or tryGetImageUrl call set; an existing file of that name is
                /// deleted and replaced.
                /// </summary>
                void bitmap_ImageOpened(object sender, RoutedEventArgs e) {
                        using (var file = IsolatedStorageFile.GetUserStoreForApplication()) {
                                if (file.FileExists(urlFileName)) { file.DeleteFile(urlFileName); }
                                IsolatedStorageFileStream stream = file.CreateFile(urlFileName);
                                var wb = new WriteableBitmap(sender as BitmapImage);
                                // Re-encodes the decoded pixels at their full size as a JPEG with
                                // quality 85.
                                wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 85);
                                stream.Close();
                        }
                }
                public void cacheImageUrl(string url,string cacheSymbol) {
                        genUrlFileName(url,cacheSymbol);
                        var bitmap = new BitmapImage(new Uri(url, UriKind.Absolute));
                        // Clearing the options makes the bitmap start loading at once rather than
                        // when it is first displayed, so ImageOpened can fire for an image that is
                        // never shown.
                        bitmap.CreateOptions = BitmapCreateOptions.None;
                        bitmap.ImageOpened += new EventHandler<RoutedEventArgs>(bitmap_ImageOpened);
                }

                void genUrlFileName(string url,string cacheSymbol) {
                        // Example: symbol "icon" and a URL ending in "/u123.jpg" give
                        // "icon_u123.jpg"; a URL with no '/' gives LastIndexOf -1, so the whole
                        // URL follows the underscore.
                        urlFileName = cacheSymbol + "_" + url.Substring(url.LastIndexOf('/') + 1);
                }
                public BitmapImage tryGetImageUrl(string url,string cacheSymbol) {
                        BitmapImage mine = null;
                        genUrlFileName(url,cacheSymbol);

                        using (var file = IsolatedStorageFile.GetUserStoreForApplication()) {
                                if (file.FileExists(urlFileName)) {
                                        mine = new BitmapImage();
                                        using (var stream = file.OpenFile(urlFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                                                mine.SetSource(stream);
                                                return mine;
                                        }
                                }
                                else
                                        return new BitmapImage(new Uri(url, UriKind.Absolute));
                        }
                }
        
        }
}
