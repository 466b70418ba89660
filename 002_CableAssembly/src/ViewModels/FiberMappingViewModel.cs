/*
 * Shows the fiber-to-optical-path mapping of the current test block. On each
 * TestBlockChangedMessage it rebuilds OpticalPaths from the first procedure's map through
 * OpticalPathViewModelsFactory, and sets whether the switch 1 and switch 2 channel columns are
 * needed. With no block, or no map, the list becomes empty. ShowMapping is a separate toggle
 * driven by the two commands and does not depend on the data.
 */
using CableAssembly.Messages;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.ViewModels
{
    internal class FiberMappingViewModel : ViewModelBase
    {
        private IReadOnlyList<OpticalPathViewModel> opticalPaths;
        private bool showSwitch1Channels;
        private bool showSwitch2Channels;
        private readonly OpticalPathViewModelsFactory opticalPathViewModelsFactory;
        private bool showMapping;
        private RelayCommand showMappingCommand;
        private RelayCommand hideMappingCommand;

        public FiberMappingViewModel(OpticalPathViewModelsFactory opticalPathViewModelsFactory)
        {
            // The handler reaches the instance through the recipient argument instead of capturing
            // this.
            Messenger.Register<TestBlockChangedMessage>(this, (r, m) => (r as FiberMappingViewModel).HandleTestBlockChangedMessage(m));
            this.opticalPathViewModelsFactory = opticalPathViewModelsFactory;
        }

        public override string Name { get => "Fiber Mapping"; }

        public IReadOnlyList<OpticalPathViewModel> OpticalPaths
        {
            get => opticalPaths;
            private set => SetProperty(ref opticalPaths, value);
        }

        public bool ShowMapping
        {
            get => showMapping;
            set => SetProperty(ref showMapping, value);
        }

        public bool ShowSwitch1Channels
        {
            get => showSwitch1Channels;
            private set => SetProperty(ref showSwitch1Channels, value);
        }

        public bool ShowSwitch2Channels
        {
            get => showSwitch2Channels;
            private set => SetProperty(ref showSwitch2Channels, value);
        }

        public RelayCommand ShowMappingCommand
        {
            get
            {
                if (showMappingCommand is null)
                {
                    // Both commands are built on first read and can always execute; each only sets
                    // ShowMapping.
                    showMappingCommand = new RelayCommand(() => ShowMapping = true, () => true);
                }
                return showMappingCommand;
            }
        }

        public RelayCommand HideMappingCommand
        {
            get
            {
                if (hideMappingCommand is null)
                {
                    hideMappingCommand = new RelayCommand(() => ShowMapping = false, () => true);
                }
                return hideMappingCommand;
            }
        }

        private void HandleTestBlockChangedMessage(TestBlockChangedMessage message)
        {
            // Only procedure 0 is checked, so a block whose map sits in a later procedure, with
            // none in the first, shows an empty list.
            if (message.NewTestBlock != null && message.NewTestBlock.Specification.Procedures[0].FiberToOpticalPathReferenceMap != null)
            {
                OpticalPaths = opticalPathViewModelsFactory.CreateOpticalPathViewModels(message.NewTestBlock.Specification.Procedures[0].FiberToOpticalPathReferenceMap);
                // A column is shown when at least one path has a channel for that switch. For
                // example, paths with Switch1Channel 3 and null give ShowSwitch1Channels true.
                ShowSwitch1Channels = OpticalPaths.Any(opticalPath => opticalPath.Switch1Channel.HasValue);
                ShowSwitch2Channels = OpticalPaths.Any(opticalPath => opticalPath.Switch2Channel.HasValue);
            }
            else
            {
                // An empty list rather than null, so bindings get an empty mapping.
                OpticalPaths = new List<OpticalPathViewModel>();
            }
        }
    }
}
