/*
 * Supplies FastReport with drawing data for one project, as either a single-drawing (Item) or a
 * list (Collection) report. RegisterData picks the branch from the report's data type. The Item
 * branch loads details for the current drawing and registers one DTO. The Collection branch loads
 * details for the whole list, converts each drawing while raising progress events, and registers
 * the list with the filters. Either branch then adds a one-element project data list, and in both
 * the manager loads details before DummyHelper converts a drawing.
 */
using TALDAREN.Controllers.Reports;
using TALDAREN.Controllers.Reports.DTO;
using TALDAREN.Model;
using Drawing = TALDAREN.Model.Drawing;
using Project = TALDAREN.Model.Project;
using ES.WPF;
using System;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Drawings;

public class DrawingsReportController : ReportControllerBase
{
    private readonly Drawing currentDrawing;
    private readonly List<Drawing> drawings;
    private readonly Project project;
    private readonly DrawingsController manager;

    /// <summary>
    /// The filters go to the base class and are applied here only to the drawing collection.
    /// </summary>
    public DrawingsReportController(Project project, DrawingsController manager, Drawing currentDrawing,
        List<Drawing> drawings, params IUserControlFilter[] filters)
        : base(filters)
    {
        this.manager = manager;
        this.currentDrawing = currentDrawing;
        this.drawings = drawings;
        this.project = project;
    }

    public DrawingsReportController()
        : base(null)
    { }

    public override ReportDataType[] ReportTypes => new[] { ReportDataType.Collection, ReportDataType.Item };

    public override bool ProjectLogoRequired(ReportDataType dataType) => true;

    /// <summary>
    /// Only Item counts as a single-item type; Collection is treated as a list.
    /// </summary>
    public override bool IsSingleItemDataType(ReportDataType dataType) => dataType == ReportDataType.Item;

    public override void RegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        // Item and Collection are different values, so at most one of the two blocks runs for a
        // given report.
        if (report.GetReportDataType() == ReportDataType.Item)
        {
            RegisterDrawing(report, fastReport);

            PrivateRegisterData(report, fastReport);
        }

        if (report.GetReportDataType() == ReportDataType.Collection)
        {
            RegisterDrawings(report, fastReport);

            PrivateRegisterData(report, fastReport);
        }
    }

    private void RegisterDrawing(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        // The single drawing goes through the same list-based detail loader as the collection,
        // wrapped in a one-element list.
        manager.LoadDrawingDetails(new List<Drawing> { currentDrawing });

        RegisterItem(report, fastReport, DummyHelper.GetDummy(currentDrawing));
    }

    private void RegisterDrawings(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        List<Controllers.Reports.DTO.Drawing> dtoDrawings = new();

        OnProgressStart();

        manager.LoadDrawingDetails(drawings);

        for (int i = 0; i < drawings.Count; i++)
        {
            // At index 0, 25, 50 and so on, ApplicationHelper.DoEvents is called between
            // conversions during a long run.
            if ((i % 25) is 0)
            {
                ApplicationHelper.DoEvents();
            }
            
            Drawing drawing = drawings[i];

            Controllers.Reports.DTO.Drawing dtoDrawing = DummyHelper.GetDummy(drawing);

            dtoDrawings.Add(dtoDrawing);

            // Progress is taken before counting the current drawing, so four drawings give 0, 25,
            // 50 and 75. The double literal avoids integer division, and an empty list never
            // reaches this division.
            OnProgress((i * 100.0D) / drawings.Count);
        }

        OnProgressEnd();
        
        // Only the drawing list is registered with Filters.
        RegisterItems(report, fastReport, dtoDrawings, Filters);
    }

    /// <summary>
    /// Both data types add the same single project DrawingsData item, registered without filters.
    /// </summary>
    private void PrivateRegisterData(TALDAREN.Model.Report report, FastReport.Report fastReport)
    {
        List<DrawingsData> drawingDatas = new()
        {
            DummyHelper.GetDummy(project)
        };

        RegisterItems(report, fastReport, drawingDatas);
    }
}
