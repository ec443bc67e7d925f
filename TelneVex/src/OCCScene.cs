/*
 * Owns a viewer and an object manager. It creates the viewer first and initialises the manager
 * with it, and it disposes of the manager before the viewer. BeginSceneUpdate and EndSceneUpdate
 * raise and lower a nesting counter on the viewer, and End never takes it below zero.
 */
using Graphic3d;
using Quantity;
using System;

namespace TelneVex
{
	public class OCCScene : IDisposable
	{
		public OCCViewer Viewer { get; }

		public OCCObjectManager ObjectManager { get; }

		public bool IsViewerDeactivated { get; set; }

		public OCCScene()
		{
			Viewer = new OCCViewer();
			ObjectManager = new OCCObjectManager();
			ObjectManager.Init(Viewer);
		}

		public void Dispose()
		{
			ObjectManager.Dispose();
			Viewer.Dispose();
		}

		public void BeginSceneUpdate()
		{
			Viewer.SceneUpdatesInProgress++;
		}

		public void EndSceneUpdate()
		{
			if (Viewer.SceneUpdatesInProgress > 0)
				Viewer.SceneUpdatesInProgress--;
		}
	}
}
