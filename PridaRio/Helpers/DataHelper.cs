/*
 * Parses an HTML stream and makes one web item for each element whose class attribute contains the
 * given text and that has a non-blank h2 child, named by that heading. It then deletes every
 * stored item of that type, saves the new ones, and clears the optional view model's items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using static PridaRio.FRGItemDatabase;

using HtmlAgilityPack;

namespace PridaRio.Helpers
{
    public static class DataHelper
    {
        /// <summary>
        /// Being async void, callers cannot await completion or catch its exceptions.
        /// </summary>
        public async static void ImportHtml(MemoryStream html, WebItemType itemType, string divClass, WebItemBaseViewModel viewModel = null)
        {
            var htmlResult = new HtmlDocument();
            htmlResult.Load(html);
            var webItems = new List<WebItem>();
            // This is a substring match, so a divClass of "post" also matches a class of "posts".
            var divs = htmlResult.DocumentNode.Descendants().Where(d => d.Attributes.Contains("class") && d.Attributes["class"].Value.Contains(divClass));
            foreach (var item in divs)
            {
                var title = item.ChildNodes.FirstOrDefault(n => n.Name == "h2");
                if (!string.IsNullOrWhiteSpace(title?.InnerText))
                {
                    var webItem = new WebItem
                    {
                        Html = item.OuterHtml,
                        ItemType = itemType.ToString(),
                        Name = title.InnerText.Replace("&amp;", "&")
                    };
                    webItems.Add(webItem);
                }
            }
            // The delete runs even when no items were parsed, which leaves the type empty.
            await App.Database.DeleteWebItemsByType(itemType);
            foreach (var item in webItems)
            {
                await App.Database.SaveWebItem(item);
            }
            viewModel?.ClearAllItems();
        }
    }
}
