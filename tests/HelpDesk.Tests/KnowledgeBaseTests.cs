/*
 * Exercises the help-desk knowledge-base API against a test database. It covers topics
 * (knowledge-base types) and solutions being created, locked, changed and deleted, solution states
 * set per solution or per topic, attachments and previews read, and solution and external
 * knowledge-base searches. Each test opens a HelpDesk and a DBSession from the TestDatabase base
 * inside using blocks and passes that same session to every call. Two private helpers read results
 * back: States queries the SOLUTION table directly by visibility value, and Titles pulls sorted
 * titles out of a search DataSet.
 */
using System.Data;
using System.Linq;
using System.Text;
using BrariVan.Business.HelpDesk;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.FileStorage;
using BrariVan.Core.Search;
using BrariVan.Core.Security;
using BrariVan.Stubs.KnowledgeBase;
using Xunit;

namespace HelpDesk.Tests
{
    public class KnowledgeBaseTests : TestDatabase
    {
        [Fact]
        public void TopicsAreCreatedReadLockedChangedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                KnowledgeBaseType printers = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Printers" });
                KnowledgeBaseType laser = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Laser", ParentId = printers.Id });
                // Reading the parent back exposes its children, so ParentId given at creation is
                // what links Laser under Printers; Single also proves there is exactly one child.
                Assert.Equal("Laser", helpDesk.GetKnowledgeBaseType(session, printers.Id).KnowledgeBaseTypes.Single().Name);
                Assert.Equal(2, helpDesk.GetAllKnowledgeBaseTypes(session).Count);

                // The extra true argument takes a lock while reading, which WasLocked reports. The
                // Unlock, Lock, Unlock sequence below expects true each time, so a lock on the
                // same object can be released and taken again.
                KnowledgeBaseType locked = helpDesk.GetKnowledgeBaseType(session, laser.Id, true);
                Assert.True(locked.WasLocked);
                locked.Name = "Laser printers";
                helpDesk.PersistKnowledgeBaseType(session, locked);
                Assert.True(helpDesk.UnlockKnowledgeBaseType(session, locked));
                Assert.True(helpDesk.LockKnowledgeBaseType(session, locked));
                Assert.True(helpDesk.UnlockKnowledgeBaseType(session, locked));

                // Deleting the child leaves the parent in place, so the delete does not reach
                // upward to Printers.
                helpDesk.DeleteKnowledgeBaseType(session, locked);
                Assert.Equal("Printers", helpDesk.GetAllKnowledgeBaseTypes(session).Single().Name);
            }
        }

        [Fact]
        public void TopicsAreDeletedInBatchWithTheirSolutions()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                KnowledgeBaseType printers = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Printers" });
                KnowledgeBaseType laser = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Laser", ParentId = printers.Id });
                Solution toner = helpDesk.CreateSolution(session, new Solution { Title = "Toner", KnowledgeBaseTypeId = laser.Id });
                helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Networks" });
                // Printers is read again only after its child and the toner solution are stored,
                // and the enumeration below starts from this reread object.
                printers = helpDesk.GetKnowledgeBaseType(session, printers.Id);

                IdCollection topics, solutions;
                Assert.True(helpDesk.EnumerateTopicsChildren(session, printers, out topics, out solutions));
                // Assert.Equal on arrays checks order: the child laser comes before printers
                // itself, and the unrelated root Networks is not listed.
                Assert.Equal(new[] { laser.Id, printers.Id }, topics.ToArray());
                Assert.Equal(new[] { toner.Id }, solutions.ToArray());

                // The batch delete removes both topics and the solution filed under the child, so
                // Networks is the only topic left and no solutions remain.
                Assert.True(helpDesk.DeleteTopicsInBatch(session, printers));
                Assert.Equal("Networks", helpDesk.GetAllKnowledgeBaseTypes(session).Single().Name);
                Assert.Empty(helpDesk.GetAllSolutions(session));
            }
        }

        [Fact]
        public void DeletingTopicsInBatchNeedsDeleteTopic()
        {
            // The clerk credential from AddUser may create a topic, but DeleteTopicsInBatch throws
            // AuthorizationException for it, and the topic is still there afterwards.
            SecurityCredentials clerk = AddUser("clerk");
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk(clerk))
            using (DBSession session = Session(clerk))
            {
                KnowledgeBaseType printers = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Printers" });
                Assert.Throws<AuthorizationException>(() => helpDesk.DeleteTopicsInBatch(session, printers));
                Assert.Single(helpDesk.GetAllKnowledgeBaseTypes(session));
            }
        }

        [Fact]
        public void SolutionsAreCreatedReadLockedChangedAndDeleted()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Solution toner = helpDesk.CreateSolution(session, new Solution { Title = "Toner", Text = "Shake the cartridge." });
                Solution paper = helpDesk.CreateSolution(session, new Solution { Title = "Paper" });
                Assert.Equal("Toner", helpDesk.GetSolution(session, toner.Id).Title);
                SolutionInfo info = helpDesk.GetSolutionInfo(session, toner.Id);
                Assert.Equal("Toner", info.Title);
                // Assert.Same demands reference identity: converting the info yields the very
                // object CreateSolution returned, not an equal copy.
                Assert.Same(toner, helpDesk.Convert(session, info));
                Assert.Equal(2, helpDesk.GetAllSolutions(session).Count);
                Assert.Equal(2, helpDesk.GetAllSolutionInfos(session).Count);

                Solution locked = helpDesk.GetSolution(session, toner.Id, true);
                Assert.True(locked.WasLocked);
                locked.Title = "Toner low";
                helpDesk.PersistSolution(session, locked);
                Assert.True(helpDesk.UnlockSolution(session, locked));
                Assert.True(helpDesk.LockSolution(session, locked));
                // DeleteSolution has two forms, one taking the locked object and one taking only
                // an id; both are used here.
                helpDesk.DeleteSolution(session, locked);

                helpDesk.DeleteSolution(session, paper.Id);
                Assert.Empty(helpDesk.GetAllSolutions(session));
            }
        }

        [Fact]
        public void SolutionStateIsSetForASolutionAndForATopic()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                int topicId = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Printers" }).Id;
                int tonerId = helpDesk.CreateSolution(session, new Solution { Title = "Toner", KnowledgeBaseTypeId = topicId }).Id;
                int paperId = helpDesk.CreateSolution(session, new Solution { Title = "Paper", KnowledgeBaseTypeId = topicId }).Id;
                // Only toner is changed; paper, in the same topic, keeps its state, so States
                // returns just toner's id.
                helpDesk.SetSolutionState(session, tonerId, SolutionStateType.Private);
                // The change is saved before States reads SOLUTION with raw SQL; the topic-wide
                // call below is checked without a separate save.
                session.SaveChanges();
                Assert.Equal(new[] { tonerId }, States(session, SolutionStateType.Private));

                Assert.True(helpDesk.SetSolutionStateForTopic(session, topicId, SolutionStateType.Private));
                // Setting the state for the topic reaches every solution filed under it, here both
                // toner and paper.
                Assert.Equal(new[] { tonerId, paperId }, States(session, SolutionStateType.Private));
            }
        }

        [Fact]
        public void SolutionAttachmentAndPreviewAreRead()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                Solution toner = helpDesk.CreateSolution(session, new Solution { Title = "Toner", Text = "Shake the cartridge." });
                using (FileStorage storage = FileStorageFactory.GetInstance(session.Credentials))
                {
                    // The file is written straight into storage under SolutionsRepository at a
                    // path of solution id, slash, file name, for example 5/steps.txt for id 5;
                    // GetSolutionAttachment finds it from the id and the bare name.
                    storage.Create(new FileContent(Encoding.UTF8.GetBytes("steps")), "SolutionsRepository", toner.Id + "/steps.txt");
                }
                Assert.Equal("steps", Encoding.UTF8.GetString(helpDesk.GetSolutionAttachment(session, toner.Id, "steps.txt").RawBytes));

                string preview = helpDesk.GetSolutionPreview(session, toner.Id);
                // The preview is HTML with the title as a level-one heading followed by the
                // solution text.
                Assert.Contains("<h1>Toner</h1>", preview);
                Assert.Contains("Shake the cartridge.", preview);
            }
        }

        [Fact]
        public void SolutionSearchFindsSolutionsAndEndUsersOnlyPublicOnes()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            using (DBSession session = Session())
            {
                int topicId = helpDesk.CreateKnowledgeBaseType(session, new KnowledgeBaseType { Name = "Printers" }).Id;
                helpDesk.CreateSolution(session, new Solution { Title = "Toner", Text = "Shake the cartridge." });
                helpDesk.CreateSolution(session, new Solution { Title = "Secret cartridge trick", State = SolutionStateType.Private });
                helpDesk.CreateSolution(session, new Solution { Title = "Paper jam", KnowledgeBaseTypeId = topicId });

                SearchHandler search = helpDesk.SearchSolutions(session, "cartridge");
                // "cartridge" matches one solution by its title and Toner by its text; Paper jam
                // has neither. Titles sorts, so the expected array is alphabetical. End-user
                // results drop the Private solution.
                Assert.Equal(new[] { "Secret cartridge trick", "Toner" }, Titles(helpDesk.GetSolutionSearchResults(session, search)));
                Assert.Equal(new[] { "Toner" }, Titles(helpDesk.GetEndUserSolutionSearchResults(session, search)));
                // Paper jam contains no "printers" in its own fields, so it is found through the
                // name of its topic.
                Assert.Equal(new[] { "Paper jam" }, Titles(helpDesk.GetSolutionSearchResults(session, helpDesk.SearchSolutions(session, "printers"))));
            }
        }

        [Fact]
        public void KnowledgeBaseSearchIsRefusedWithoutLicence()
        {
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            {
                // Without a licence both search entry points refuse with a HelpDeskException
                // carrying NoKnowledgeBaseLicenseError.
                HelpDeskException refused = Assert.Throws<HelpDeskException>(() => helpDesk.SearchKnowledgeBase("toner", true));
                Assert.Equal(HelpDeskErrorCode.NoKnowledgeBaseLicenseError, refused.ErrorCode);
                refused = Assert.Throws<HelpDeskException>(() => helpDesk.SearchKnowledgeBase2(null, "toner"));
                Assert.Equal(HelpDeskErrorCode.NoKnowledgeBaseLicenseError, refused.ErrorCode);
            }
        }

        [Fact]
        public void KnowledgeBaseSearchResultsComeFromTheService()
        {
            // KnowledgeBaseService from the stubs namespace is given one article, and both result
            // calls below must return it.
            KnowledgeBaseService.AddArticle("Replacing toner", "http://kb/1", "How to change a toner cartridge");
            // The handler as SearchKnowledgeBase fills it behind the licence check.
            KnowledgeBaseSearchHandler search = new KnowledgeBaseSearchHandler
            {
                KnowledgeBaseUserName = "SERIAL-1",
                SearchName = "KnowledgeBase",
                SearchTerms = "toner cartridge"
            };
            using (BrariVan.Business.HelpDesk.HelpDesk helpDesk = HelpDesk())
            {
                // GetKnowledgeBaseSearchResults returns an object that holds a DataTable, while
                // the second form returns a DataSet whose first table has the same Url column.
                DataTable results = (DataTable)helpDesk.GetKnowledgeBaseSearchResults(search);
                Assert.Equal("http://kb/1", results.Rows.Cast<DataRow>().Single()["Url"]);
                Assert.Equal("http://kb/1", helpDesk.GetKnowledgeBaseSearchResults2(null, search).Tables[0].Rows[0]["Url"]);
            }
        }

        private static int[] States(DBSession session, SolutionStateType state)
        {
            // SolutionVisibilityTypeId stores the enum's integer value; ordering by id makes the
            // returned array independent of row order.
            DataTable rows = session.Select("SELECT SOLUTIONID FROM SOLUTION WHERE SolutionVisibilityTypeId = @p0 ORDER BY SOLUTIONID", (int)state);
            return rows.Rows.Cast<DataRow>().Select(r => (int)r[0]).ToArray();
        }

        private static string[] Titles(DataSet results)
        {
            // Titles come from the TITLE column of the first table and are sorted, so assertions
            // can list them alphabetically whatever order the search returns.
            return results.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["TITLE"]).OrderBy(t => t).ToArray();
        }
    }
}
