/*
 * Base for project loaders. LoadAsync casts the project to TProject, which throws if the type does
 * not match, and awaits the subclass's scene load. It then passes the scene's transform to the
 * injected object processor when one is bound.
 */
using System;
using Cysharp.Threading.Tasks;
using ELNERA.BaseUnity;
using JetBrains.Annotations;
using Zenject;

namespace ELNERA.XRProjBase
{
	public abstract class XRProjectLoader<TProject> : IXRProjectLoader, IDisposable where TProject : IXRProject
	{
		[CanBeNull] [InjectOptional] protected IObjectProcessorService ObjectProcessor { get; private set; }

		protected abstract UniTask<XRScene> Internal_LoadScene(TProject project);

		public async UniTask<XRScene> LoadAsync(IXRProject project)
		{
			var scene = await Internal_LoadScene((TProject) project);

            ObjectProcessor?.Process(scene.transform);
			return scene;
		}

		public abstract void Dispose();
	}
}
