/*
 * Supplies FastReport with sending-item data, either for one current item (Item) or for a list
 * (Collection). In each branch the manager loads details before DummyHelper turns the items into
 * DTOs, which go to the base class RegisterItem or RegisterItems. No progress events are raised,
 * no project data is added and the filters are not passed on.
 */
using System.Collections.Generic;
using TALDAREN.Model;
using SendingItem = TALDAREN.Model.SendingItem;
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.ResX;
using ES.WPF;

namespace TALDAREN.Controllers.Drawings;

public class SendingItemsReportController : ReportControllerBase
{
    private readonly SendingItem currentSendingItem;
    private readonly List<SendingItem> sendingItems;
    private readonly DrawingsController manager;

    /// <summary>
    /// The filters reach only the base class; RegisterSendingItems calls RegisterItems without
    /// Filters.
    /// </summary>
    public SendingItemsReportController(DrawingsController manager, SendingItem currentSendingItem,
        List<SendingItem> sendingItems, params IUserControlFilter[] filters)
        : base(filters)
    {
        this.manager = manager;
        this.currentSendingItem = currentSendingItem;
        this.sendingItems = sendingItems;
    }

    public SendingItemsReportController()
        : base(null)
    { }

    public override ReportDataType[] ReportTypes => new[] { ReportDataType.Collection, ReportDataType.Item };

    public override bool ProjectLogoRequired(ReportDataType dataType) => true;

    public override void RegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        if (report.GetReportDataType() == ReportDataType.Item)
        {
            RegisterSendingItem(report, fastReport);
        }

        if (report.GetReportDataType() == ReportDataType.Collection)
        {
            RegisterSendingItems(report, fastReport);
        }
    }

    private void RegisterSendingItems(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        List<TALDAREN.Controllers.Reports.DTO.SendingItem> dtoSendingItems = new();

        // Details for the whole list are loaded in one call before conversion. An empty list still
        // registers an empty DTO list.
        manager.LoadSendingItemsDetails(sendingItems);

        for (int i = 0; i < sendingItems.Count; i++)
        {
            dtoSendingItems.Add(DummyHelper.GetDummy(sendingItems[i]));
        }
        
        RegisterItems(report, fastReport, dtoSendingItems);
    }

    private void RegisterSendingItem(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        // With no current item, an Item report gets no data and the manager is not called.
        if (currentSendingItem != null)
        {
            manager.LoadSendingItemsDetails(new List<SendingItem> { currentSendingItem });
            RegisterItem(report, fastReport, DummyHelper.GetDummy(currentSendingItem));
        }
    }
}
