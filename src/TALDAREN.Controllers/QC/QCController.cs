/*
 * Manages a project's quality-control checklists through the entity context it inherits from
 * ProjectController. Each list belongs to a phase and a trade and holds QCItems, which can link
 * shared photos, be filled from templates or DTOs, and be turned into numbered deficiencies. The
 * add and copy methods only add or change entities in the context and never call SaveChanges;
 * AddToDeficiencies is the one method here that saves, once per new deficiency. Items built from
 * templates or DTOs keep the source GUID, which AddToDeficiencies later uses to find the template
 * and raise its DeficienciesCreated count. A small static helper turns a nullable check result
 * into a display label.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using TALDAREN.ResX;
using TALDAREN.Controllers.DTO;
using BELVOVEX.Log;
using System.IO;
using BELVOVEX.Tools;

namespace TALDAREN.Controllers.QC
{
    public class QCController : ProjectController
    {
        public QCController(ConnectionManager connectionManager, int projectID, string userName) : base(connectionManager, projectID, userName)
        {
        }

        public QCController(int projectID, string userName) : base(projectID, userName)
        {
        }

        /// <summary>
        /// Editing and printing are gated by separate rights, so a user may be able to print lists
        /// they cannot change.
        /// </summary>
        public bool CanEdit()
        {
            return HasRight(Rights.QCEdit);
        }
        public bool CanPrint()
        {
            return HasRight(Rights.QCPrint);
        }

        public List<string> GetCategories()
        {
            // Collects the category of every item on every list of the current project, so the
            // result reflects categories in use rather than a fixed set.
            var query = context.QCItems.Where(x => x.QCList.ProjectID == ProjectID).Select(x => x.Category).OrderBy(x => x).Distinct();
            return Executor.GetList(query);
        }

        #region phases and trades

        #region trades

        public QCTrade AddQCTrade(string name)
        {
            // Only NameDE is set, so Order and GUID keep their defaults unless the caller assigns
            // them, as the DTO import does with GUID.
            var item = new QCTrade()
            {
                NameDE = name
            };
            context.QCTrades.Add(item);

            return item;
        }

        public QCTrade GetQCTrade(int id)
        {
            var query = context.QCTrades.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        /// <summary>
        /// GUID lookups let imported data name a trade by a stable identifier instead of a database
        /// ID.
        /// </summary>
        public QCTrade GetQCTrade(Guid id)
        {
            var query = context.QCTrades.Where(x => x.GUID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public List<QCTrade> GetQCTrades()
        {
            var query = context.QCTrades.OrderBy(x => x.Order);
            return Executor.GetList(query);
        }

        #endregion

        #region phases

        public QCPhase AddQCPhase(string name)
        {
            var item = new QCPhase()
            {
                NameDE = name
            };
            context.QCPhases.Add(item);

            return item;
        }

        public QCPhase GetQCPhase(int id)
        {
            var query = context.QCPhases.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public QCPhase GetQCPhase(Guid id)
        {
            var query = context.QCPhases.Where(x => x.GUID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public List<QCPhase> GetQCPhases()
        {
            var query = context.QCPhases.OrderBy(x => x.Order);
            return Executor.GetList(query);
        }


        #endregion

        #endregion


        #region lists

        public List<QCList> GetQCLists()
        {
            // Including QCItems loads each list's items in the same query, so callers can count or
            // show them without loading them one list at a time.
            var query = context.QCLists.Include(x => x.QCItems).Where(x => x.ProjectID == projectID).OrderBy(x => x.CheckedOn);
            return Executor.GetList(query);
        }

        public List<QCList> GetOpenQCLists()
        {
            var query = context.QCLists.Include(x => x.QCItems).Where(x => x.ProjectID == projectID && x.IsCompleted == false).OrderBy(x => x.CheckedOn);
            return Executor.GetList(query);
        }

        public List<QCList> GetQCLists(QCPhase phase, QCTrade trade)
        {
            // A null phase or trade means no filter on that field; with both null this returns
            // every list of the project, ordered by CheckedOn.
            var query = context.QCLists.Include(x => x.QCItems).Where(x => x.ProjectID == projectID);

            if (phase != null)
            {
                query = query.Where(x => x.QCPhaseID == phase.ID);
            }
            if (trade != null)
            {
                query = query.Where(x => x.QCTradeID == trade.ID);
            }
            query = query.OrderBy(x => x.CheckedOn);

            return Executor.GetList(query);
        }

        public QCList GetQCList(int id)
        {
            var query = context.QCLists.Include(x => x.QCItems).Include(x => x.QCPhase).Include(x => x.QCTrade).Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public void LoadQCListDetails(QCList item)
        {
            if (item == null)
            {
                return;
            }



            // The returned list is discarded; the query runs only to bring the item's QCItems,
            // QCPhase and QCTrade into the context alongside the entity already held.
            var query = context.QCLists
                .Include(x => x.QCItems)
                .Include(x => x.QCPhase)
                .Include(x => x.QCTrade)
                .Where(x => x.ID == item.ID);
            Executor.GetList(query);
        }

        public void RefreshQCList(QCList item)
        {
            RefreshItem(item, context.QCLists);
        }

        public QCList AddQCList(QCPhase phase, QCTrade trade)
        {
            // Both public add methods share this helper and differ only in IsMatrix.
            var item = addQCListIternal(phase, trade);
            item.IsMatrix = false;

            return item;
        }

        public QCList AddQCMatrixList(QCPhase phase, QCTrade trade)
        {
            var list = addQCListIternal(phase, trade);
            list.IsMatrix = true;

            return list;
        }

        private QCList addQCListIternal(QCPhase phase, QCTrade trade)
        {
            var item = new QCList()
            {
                ProjectID = projectID
            };
            // CheckedBy stays unset when the user has no linked employee; CheckedOn is always the
            // current local time.
            if (User.Employee != null)
            {
                item.CheckedBy = User.Employee.Name;
            }
            item.CheckedOn = DateTime.Now;
            item.Name = TALDAREN.ResX.TALDAREN.NewQCList;
            item.IsCompleted = false;
            item.QCPhase = phase;
            item.QCTrade = trade;
            context.QCLists.Add(item);

            return item;
        }

        public QCList AddQCList(QCTemplate[] templates)
        {
            if (templates != null)
            {
                // The templates array must hold at least one element, because First throws on an
                // empty one. Phase and trade come from the first template only, even if later
                // templates name others.
                var list = AddQCList(templates.First().QCPhase, templates.First().QCTrade);
                AddToQCList(list, templates);
                return list;
            }
            return null;
        }

        public List<QCItem> AddToQCList(QCList list, QCTemplate[] templates)
        {
            var result = new List<QCItem>();
            if (templates != null)
            {
                // Templates are walked in ascending Sort order; each new item keeps the template's
                // GUID, linking it back for deficiency counting, and the template's Checked
                // counter rises by one per use.
                foreach (var template in templates.OrderBy(x => x.Sort))
                {
                    var item = AddQCItem(list);
                    item.Check = template.Check;
                    item.AcceptanceCriteria = template.AcceptanceCriteria;
                    item.GUID = template.GUID;
                    item.Sort = template.Sort;
                    template.Checked++;

                    result.Add(item);
                }
            }
            return result;
        }

        public QCList AddQCList(QCItemDTO[] dtoItems)
        {
            if (dtoItems != null)
            {
                var first = dtoItems.First();
                // Phase and trade are matched by GUID from the first DTO. If none exists, one is
                // created with the DTO's name and GUID; for example, an unknown PhaseID produces a
                // new phase with NameDE set to first.Phase and that same GUID.
                var phase = GetQCPhase(first.PhaseID);
                if (phase == null)
                {
                    phase = AddQCPhase(first.Phase);
                    phase.GUID = first.PhaseID;
                }
                var trade = GetQCTrade(first.TradeID);
                if (trade == null)
                {
                    trade = AddQCTrade(first.Trade);
                    trade.GUID = first.TradeID;
                }

                var list = AddQCList(phase, trade);
                AddToQCList(list, dtoItems);

                return list;
            }
            return null;
        }

        public List<QCItem> AddToQCList(QCList list, QCItemDTO[] dtoItems)
        {
            var result = new List<QCItem>();
            if (dtoItems != null)
            {
                foreach (var dtoItem in dtoItems.OrderBy(x => x.Order))
                {
                    // Unlike the template overload, this one also copies Category, and it changes
                    // no counter on any source.
                    var item = AddQCItem(list);
                    item.Check = dtoItem.Check;
                    item.AcceptanceCriteria = dtoItem.AcceptanceCriteria;
                    item.GUID = dtoItem.ID;
                    item.Sort = dtoItem.Order;
                    item.Category = dtoItem.Category;

                    result.Add(item);
                }
            }
            return result;
        }

        public QCList CopyQCList(QCList list)
        {
            // AddQCList sets IsMatrix to false, and the flag is overwritten below so a matrix list
            // stays a matrix. Name, checker and check date are copied rather than reset, so the
            // copy looks like the original until it is edited.
            var newList = AddQCList(list.QCPhase, list.QCTrade);
            newList.Name = list.Name;
            newList.CheckedBy = list.CheckedBy;
            newList.CheckedOn = list.CheckedOn;
            newList.IsMatrix = list.IsMatrix;

            // Each item goes through the private CopyQCItem overload, so items land in the new
            // list rather than the source list.
            foreach (var item in list.QCItems)
            {
                CopyQCItem(item, newList);
            }

            return newList;
        }

        public void DeleteQCList(QCList item)
        {
            // ToList takes a snapshot first because deleting items can change the QCItems
            // collection while it is being enumerated. Items are removed before their list.
            item.QCItems.ToList().ForEach(x => DeleteQCItem(x));
            DeleteItem(item, context.QCLists);
        }
        #endregion


        #region items

        public List<QCItem> GetQCItems(QCList list)
        {
            // Items are returned with the highest Sort first, which is why a copy with Sort + 1 is
            // listed just above its original.
            var query = context.QCItems.Where(x => x.QCListID == list.ID).OrderByDescending(x => x.Sort);
            return Executor.GetList(query);
        }

        public List<QCItem> GetQCItems()
        {
            var query = context.QCItems.Where(x => x.QCList.ProjectID == projectID).OrderByDescending(x => x.Sort);
            return Executor.GetList(query);
        }

        public QCItem GetQCItem(int id)
        {
            var query = context.QCItems.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public void LoadQCItemDetails(List<QCItem> items)
        {
            // A null or empty list returns before any database call is made.
            if (items == null || items.Count() == 0)
            {
                return;
            }



            var ids = items.ConvertAll(x => x.ID);
            // The ID list becomes a Contains filter, so one query loads the parent list and photos
            // for every given item; the result is discarded because only the loaded related data
            // is wanted.
            var query = context.QCItems.Include(x => x.QCList).Include(x => x.Photos).Where(x => ids.Contains(x.ID));
            Executor.GetList(query);
        }

        public void RefreshQCItem(QCItem item)
        {
            RefreshItem(item, context.QCItems);
        }

        public QCItem AddQCItem(QCList list)
        {
            // The item is attached by setting both ends of the relation instead of calling
            // context.QCItems.Add; it reaches the context through its list.
            var item = new QCItem()
            {
                Sort = 0,
                Check = "New Check",
            };
            list.QCItems.Add(item);
            item.QCList = list;

            return item;
        }

        public QCItem CopyQCItem(QCItem item)
        {
            // Copies into the item's own list, so the duplicate sits beside the original.
            return CopyQCItem(item, item.QCList);
        }

        private QCItem CopyQCItem(QCItem item, QCList newList)
        {
            var newItem = AddQCItem(newList);
            newItem.Category = item.Category;
            newItem.GUID = item.GUID;
            newItem.Location = item.Location;
            newItem.Check = item.Check;
            newItem.AcceptanceCriteria = item.AcceptanceCriteria;
            newItem.Comments = item.Comments;
            // Example: copying an item with Sort 3 gives Sort 4, which GetQCItems lists just
            // before the original. DeficiencyID is not copied, so the copy has no deficiency of
            // its own.
            newItem.Sort = item.Sort + 1;
            newItem.WBSItem = item.WBSItem;

            // Photos are linked rather than duplicated: the same Photo entities are added to the
            // copy's collection and become shared by both items.
            foreach (var photo in item.Photos)
            {
                AddPhotoToQCItem(newItem, photo);
            }
            return newItem;
        }

        public void DeleteQCItem(QCItem item)
        {
            DeleteItem(item, context.QCItems);
        }

        #endregion

        #region Templates
        public List<QCTemplate> GetQCTemplates()
        {
            var query = context.QCTemplates;
            // The query runs first and the descending Sort order is applied in memory to the
            // loaded templates.
            return Executor.GetList(query).OrderByDescending(x => x.Sort).ToList();
        }

        public QCTemplate AddQCTemplate(QCItem item)
        {
            // A template made from an item starts with ApprovalPending set and a fresh GUID. It
            // takes its phase and trade from the item's list, so item.QCList must be loaded.
            var template = new QCTemplate()
            {
                AcceptanceCriteria = item.AcceptanceCriteria,
                ApprovalPending = true,
                Check = item.Check,
                GUID = Guid.NewGuid(),
                QCPhase = item.QCList.QCPhase,
                QCTrade = item.QCList.QCTrade
            };
            if (User.Employee != null)
            {
                template.SubmittedBy = User.Employee.Name;
            }
            template.SubmittedOn = DateTime.Now;

            context.QCTemplates.Add(template);

            return template;
        }

        public void DeleteQCTemplate(QCTemplate item)
        {
            DeleteItem(item, context.QCTemplates);
        }
        #endregion

        #region Deficiencies
        public void AddToDeficiencies(List<QCItem> items, QCList list)
        {
            // An empty list also returns here, since All is true for no elements, so no empty
            // occasion is ever created.
            if (items.All(x => x.DeficiencyID.HasValue))
            {
                return;
            }

            // One occasion is created per call and shared by every deficiency made in this pass;
            // it takes the list's name, check date and project.
            var occasion = new DeficiencyOccasion()
            {
                Name = list.Name,
                Date = list.CheckedOn,
                ProjectID = list.ProjectID
            };
            context.DeficiencyOccasions.Add(occasion);

            foreach (var item in items)
            {
                if (!(item.DeficiencyID.HasValue))
                {
                    var deficiency = new Deficiency()
                    {
                        ProjectID = item.QCList.ProjectID
                    };
                    context.Deficiencies.Add(deficiency);

                    deficiency.Comments = item.Comments;
                    deficiency.DateEntered = DateTime.Now;
                    deficiency.CreatedOn = DateTime.Now;
                    if (User.Employee != null)
                    {
                        deficiency.CreatedBy = User.Employee.Name;
                    }
                    // The next number is the project's highest existing number plus one, or 1 when
                    // the project has none. SaveChanges runs inside the loop so the next Max query
                    // sees this number. Example: with a highest number of 7, two items get 8 and
                    // 9.
                    var number = context.Deficiencies.Where(x => x.ProjectID == projectID).Max(x => x.Number);
                    if (!(number.HasValue))
                    {
                        number = 0;
                    }
                    deficiency.Number = number + 1;
                    deficiency.WBSItem = item.WBSItem;
                    deficiency.Location = item.Location;
                    deficiency.Description = TALDAREN.ResX.TALDAREN.CheckFailed + ":" + Environment.NewLine + item.Check;
                    deficiency.Occasion = occasion;

                    SaveChanges();

                    // The deficiency ID is only known after the save above, which is why the item
                    // is linked to it afterwards.
                    item.DeficiencyID = deficiency.ID;
                    if (item.GUID.HasValue)
                    {
                        // The item's GUID, inherited from a template or DTO, finds the source
                        // template, whose counter records how many deficiencies it has produced.
                        var template = context.QCTemplates.FirstOrDefault(x => x.GUID == item.GUID);
                        if (template != null)
                        {
                            template.DeficienciesCreated++;
                        }
                    }
                }
            }
        }
        #endregion

        #region Photos
        public List<Photo> GetPhotos()
        {
            var query = context.Photos.Where(x => x.ProjectID == projectID).OrderByDescending(x => x.PhotoTaken);
            return Executor.GetList(query);
        }

        public Photo GetPhoto(int id)
        {
            var query = context.Photos.Where(x => x.ID == id);
            return Executor.GetFirstOrDefault(query);
        }

        public void SavePhoto(Photo item, string fileName)
        {
            try
            {
                // Any existing file is deleted first, so a photo without a GUID leaves no file
                // behind rather than a stale one.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                if (item.GUID != null)
                {
                    // A stored CRC is passed as an unsigned value; without one, null is passed.
                    DownloadFile(item.GUID.Value, fileName, item.CRC == null ? (uint?)null : (uint)item.CRC.Value);
                }

            }
            catch (Exception ex)
            {
                // Failures from deleting or downloading are passed to OnDataError instead of being
                // thrown to the caller.
                OnDataError(ex);
            }
        }

        public List<Photo> GetPhotos(QCItem item)
        {
            // Photos and items are many-to-many, so the match goes through each photo's QCItems
            // collection.
            var query = context.Photos.Where(i => i.QCItems.Any(x => x.ID == item.ID));
            return Executor.GetList(query);
        }

        public void AddPhotoToQCItem(QCItem item, Photo photo)
        {
            item.Photos.Add(photo);
        }

        public void RemovePhotoFromQCItem(QCItem item, Photo photo)
        {
            item.Photos.Remove(photo);
        }

        public byte[] GetPhotoFile(Photo photo)
        {
            if (photo == null || photo.GUID == null)
            {
                return null;
            }
            // Events are switched off while the file downloads and back on afterwards. A photo
            // with no GUID returns null without downloading anything.
            this.eventsEnabled = false;
            byte[] file = DownloadFile(photo.GUID.Value, photo.CRC == null ? (uint?)null : (uint)photo.CRC.Value);
            eventsEnabled = true;

            return file;
        }

        public void RefreshPhoto(Photo photo)
        {
            RefreshItem(photo, context.Photos);
        }
        #endregion
    }

    public static class QCHelper
    {
        /// <summary>
        /// Maps a three-state result: true gives the localized OK text, false gives NotOK, and null
        /// gives the fixed string "N/A", which is not localized.
        /// </summary>
        public static string GetStatusName(bool? ok)
        {
            if (ok.HasValue)
            {
                if (ok.GetValueOrDefault())
                {
                    return TALDAREN.ResX.TALDAREN.OK;
                }
                return TALDAREN.ResX.TALDAREN.NotOK;
            }
            return "N/A";
        }
    }
}
