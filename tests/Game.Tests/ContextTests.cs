// StrangeIoC as the game uses it: a context mediating its views and running commands from signals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Assets.Scripts.Web_Service;
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Gifting;
using PirateKings.Framework;
using PirateKings.Framework.BinderHelpers;
using PirateKings.Framework.Mediators.Gifting;
using PirateKings.Framework.Signals.Gifting;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Engine")]
	public class ContextTests
	{
		// Made as GameplayContext makes its gifting part: signals drive commands, gifting bound on.
		private class GiftingContext : BaseMvcsContext
		{
			public GiftingContext(MonoBehaviour view) : base(view, true) { }

			protected override void addCoreComponents()
			{
				base.addCoreComponents();
				injectionBinder.Unbind<ICommandBinder>();
				injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
			}

			protected override void MapBindings()
			{
				GiftingBinderHelper.BindGiftingFeature(this, true);
			}
		}

		private class GiftingContextView : ContextView
		{
			private void Awake()
			{
				context = new GiftingContext(this);
				context.Start();
			}
		}

		// Keeps the request a call would send instead of sending it.
		private class RecordingCommunicator : SimpleRetryCommunicator
		{
			public string Sent;

			public RecordingCommunicator() : base(1, "http://127.0.0.1:9", 0f, 1f) { }

			public override IEnumerator WebServiceCall<T>(string functionName, byte[] postData, List<Action<T>> callbacks, int retriesCount = 0, float timeoutDelay = 0f, params string[] parameters)
			{
				Sent = functionName + " " + Encoding.ASCII.GetString(postData);
				yield break;
			}
		}

		private static GiftingIndicatorView BuildIndicator(out GiftingContext context)
		{
			Boot.Contexts();
			GiftingIndicatorView view = null;
			EngineHost.Build(() =>
			{
				var root = new GameObject("Gifting");
				root.AddComponent<GiftingContextView>();
				var child = new GameObject("GiftingIndicator");
				child.transform.SetParent(root.transform, false);
				view = child.AddComponent<GiftingIndicatorView>();
				typeof(GiftingIndicatorView).GetField("_indicatorAnimator", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view, child.AddComponent<Animator>());
			});
			context = (GiftingContext)view.GetComponentInParent<GiftingContextView>().context;
			return view;
		}

		[Fact]
		public void ViewWakingGetsItsMediatorInjectedAndRegistered()
		{
			var view = BuildIndicator(out _);
			Assert.Same(view, view.GetComponent<GiftingIndicatorMediator>().View);
			// OnRegister subscribed the view to the gifting manager, which follows the bootstrapper's gift data.
			JellyServiceLocator.GiftDataManager.HasNewGifts.Value = true;
			Assert.True(view.HasNewGifts);
		}

		[Fact]
		public void SignalRunsItsCommandWithThePayload()
		{
			BuildIndicator(out var context);
			var communicator = new RecordingCommunicator();
			JellyServiceLocator.CkmClient.ServerCommunicator = communicator;
			context.GetInstance<ClaimGiftSignal>().Dispatch("gift-7");
			Assert.StartsWith("v3.6/gifting/claimGift ", communicator.Sent);
			Assert.Contains("\"gift-7\"", communicator.Sent);
		}
	}
}
