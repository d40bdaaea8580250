/*
 * Writes a project, an article index and a tag list into the folder given as the only argument,
 * then reads each file back through Serializer and prints what it read. The folder is created
 * first so the three writes have somewhere to go, and every Load must follow its Save because it
 * reads the file that Save just produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lormezo.Core.Serialization;
using lormeZo.Service.Contracts.Data;

namespace Lormezo.Core.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- DIR");
                // Exit code 2 marks wrong usage, as opposed to 0 at the end.
                return 2;
            }

            string dir = args[0];
            // CreateDirectory does nothing when the folder already exists, so a rerun reuses it.
            Directory.CreateDirectory(dir);
            string projectFile = Path.Combine(dir, "project.json");
            string indexFile = Path.Combine(dir, "index.xml");
            string tagsFile = Path.Combine(dir, "tags.xml");
            // One timestamp serves both articles, so their create and modify dates are identical.
            DateTime now = DateTime.Now;

            Serializer.SaveProject(new Project { Id = BaseProjectController.GenerateProjectId(), Title = "Field notes" }, projectFile);
            Serializer.SaveIndex(new List<ArticleEntry>
            {
                new ArticleEntry { Id = "home", Title = "Home", CreateUser = "ann", CreateDate = now, ModifyUser = "ann", ModifyDate = now },
                new ArticleEntry { Id = "birds", Title = "Birds", CreateUser = "ann", CreateDate = now, ModifyUser = "bob", ModifyDate = now }
            }, indexFile);
            Serializer.SaveTags(new List<Tag> { new Tag { Title = "nature" }, new Tag { Title = "draft" } }, tagsFile);

            Project project = Serializer.LoadProject(projectFile);
            Console.WriteLine("Project: " + project.Title);
            foreach (ArticleEntry article in Serializer.LoadIndex(indexFile))
                Console.WriteLine("Article: " + article.Id + " " + article.Title);
            foreach (Tag tag in Serializer.LoadTags(tagsFile))
                Console.WriteLine("Tag: " + tag.Title);

            return 0;
        }
    }
}
