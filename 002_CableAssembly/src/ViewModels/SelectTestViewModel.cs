/*
 * Mirrors the test blocks of a test plan into a bindable list with one selected block, and hands
 * the chosen block to the test while a change transaction is in progress. Three messenger handlers
 * reload the list. A finished plan change or a cancelled change reads the test's current plan,
 * while a plan that is still changing is read from the message itself. Each reload selects the
 * first block, or clears both list and selection when there is no plan. Back only sends a message
 * and leaves any further handling to whoever receives it.
 */
using CableAssembly.Messages;
using CableAssembly.Models.Testing;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.ViewModels;
/// <summary>
/// The select test view model for cable assembly.
/// </summary>
internal class SelectTestViewModel : ViewModelBase
{
    #region Fields
    private readonly ITest test;
    private List<TestBlock> testBlocks;
    private TestBlock selectedTestBlock;
    private readonly IDialogService dialogService;
    private AsyncRelayCommand selectTestBlockCommand;
    private RelayCommand backCommand;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="SelectTestViewModel"/>
    /// </summary>
    public SelectTestViewModel(ITest test,
        IDialogService dialogService)
        : base()
    {
        this.test = test;
        this.dialogService = dialogService;


        // Registered in the constructor rather than on navigation, so the list keeps following the
        // test even while this page is not shown.
        Messenger.Register<TestPlanChangedMessage>(this, (r, m) => ((SelectTestViewModel)r).HandleTestPlanChangedMessage(m));
        Messenger.Register<TestPlanChangingMessage>(this, (r, m) => ((SelectTestViewModel)r).HandleTestPlanChangingMessage(m));
        Messenger.Register<TestChangesCancelledMessage>(this, (r, m) => ((SelectTestViewModel)r).HandleTestChangesCancelledMessage(m));
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets the name that describes this page.
    /// </summary>
    public override string Name => "Select Test";

    public List<TestBlock> TestBlocks
    {
        get { return testBlocks; }
        private set { SetProperty(ref testBlocks, value); }
    }

    public TestBlock SelectedTestBlock
    {
        get { return selectedTestBlock; }
        set 
        { 
            SetProperty(ref selectedTestBlock, value); 
        }
    }

    #endregion Properties

    #region Commands

    /// <summary>
    /// Command to set the selected test block for the change transaction.
    /// </summary>
    public AsyncRelayCommand SelectTestBlockCommand => this.selectTestBlockCommand ??= new(async () =>
    {
        try
        {
            // Outside a change transaction the selection is not applied to the test, and the
            // command completes without any message.
            if (test.ChangeTransactionInProgress)
            {
                test.SetTestBlockForChangeTransaction(SelectedTestBlock);
            }           
        }
        catch (ArgumentException ex)
        {
            // Only an ArgumentException is turned into an error dialog; any other exception from
            // the test escapes the command.
            await dialogService.ShowErrorAsync(ex, "");
        }
    }, () => true);

    public RelayCommand BackCommand => this.backCommand ??= new(() =>
    {
        Messenger.Send(new SelectTestGoBackMessage());
    }, () => true);

    #endregion Commands

    #region Handlers

    private void HandleTestPlanChangedMessage(TestPlanChangedMessage message)
    {
        if (test.TestPlan is not null)
        {
            TestBlocks = test.TestPlan.TestBlocks;
            // FirstOrDefault leaves the selection null when the plan has no blocks.
            SelectedTestBlock = TestBlocks.FirstOrDefault(); 
        }
        else
        {
            TestBlocks = null;
            SelectedTestBlock = null;
        }
    }

    private void HandleTestPlanChangingMessage(TestPlanChangingMessage message)
    {
        if (message.NewTestPlan is not null)
        {
            // Uses the plan carried by the message rather than test.TestPlan, so the blocks shown
            // match the plan being switched to.
            TestBlocks = message.NewTestPlan.TestBlocks;
            SelectedTestBlock = TestBlocks.FirstOrDefault();
        }
        else
        {
            TestBlocks = null;
            SelectedTestBlock = null;
        }
    }

    private void HandleTestChangesCancelledMessage(TestChangesCancelledMessage message)
    {
        if (test.TestPlan is not null)
        {
            // After a cancel, the test's current plan is shown again, replacing blocks that a
            // changing message may have loaded.
            TestBlocks = test.TestPlan.TestBlocks;
            SelectedTestBlock = TestBlocks.FirstOrDefault();
        }
        else
        {
            TestBlocks = null;
            SelectedTestBlock = null;
        }
    }
    #endregion Handlers
}
