/*
 * Holds the state shared by real-time views: the current fiber and whether it failed, the fibers
 * the operator may switch to, and a command that sends the switch to the test. Subclasses set the
 * fiber, the failure flag and the fiber list from status updates. Assigning the list also
 * recomputes whether more than one fiber is offered.
 */
using System.Collections.Generic;
using System.Linq;
using CableAssembly.Models.Testing;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Input;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.TestPlans.TestBlockActions;

namespace CableAssembly.ViewModels;

internal abstract class RealTimeViewModelBase : ViewModelBase
{
    public RealTimeViewModelBase(ITest test, RealTimeFiberViewModelsFactory realTimeFiberViewModelsFactory)
    {
        this.test = test;
        this.realTimeFiberViewModelsFactory = realTimeFiberViewModelsFactory;
        FiberFailed = false;
    }

    public string? Fiber
    {
        get => fiber;
        protected set => SetProperty(ref fiber, value);
    }

    public bool FiberFailed
    {
        get => fiberFailed;
        protected set => SetProperty(ref fiberFailed, value);
    }

    public bool ChangingFiber
    {
        get => changingFiber;
        // Publicly settable so the view can open and close the fiber picker. Choosing a fiber
        // closes it.
        set => SetProperty(ref changingFiber, value);
    }

    public bool MultipleAvailableFibers
    {
        get => multipleAvailableFibers;
        private set => SetProperty(ref multipleAvailableFibers, value);
    }

    public IReadOnlyList<RealTimeFiberViewModel>? AvailableFibers
    {
        get => availableFibers;

        protected set
        {
            SetProperty(ref availableFibers, value);
            // Recomputed on every assignment: one fiber gives false, and two or more give true.
            MultipleAvailableFibers = AvailableFibers!.Count() > 1;
        }
    }

    /// <summary>
    /// Created once on first access, and it can always execute.
    /// </summary>
    public RelayCommand<RealTimeFiberViewModel>? ChangeFiberCommand => changeFiberCommand ??= new RelayCommand<RealTimeFiberViewModel>(realTimeFiber =>
    {
        // Closes the picker before the change is sent to the test.
        ChangingFiber = false;
        test.PerformAction(new ChangeFiberAction(realTimeFiber.Fiber));
    }, realTimeFiber => true);

    protected ITest test;

    protected RealTimeFiberViewModelsFactory realTimeFiberViewModelsFactory;

    private string fiber;

    private bool changingFiber;

    private bool fiberFailed;

    private bool multipleAvailableFibers;

    private IReadOnlyList<RealTimeFiberViewModel>? availableFibers;

    private RelayCommand<RealTimeFiberViewModel>? changeFiberCommand;
}
