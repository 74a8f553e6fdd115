/*
 * Contracts that separate game logic from its host and from its Unity presentation.
 * ILogicRunEnvironment gives host queries, stage enter, update and exit hooks, logic event
 * forwarding and int or string storage by key, and it hands out the IObjViewFactory. That factory
 * builds an IObjView for a LogicObj, which InitView binds to that object. Logic objects are
 * created and destroyed through ILogicObjFactory and found by ulong id through ILogicObjMgr.
 */
using UnityEngine;

namespace ElnoNia
{
	public interface ILogicRunEnvironment
	{
		bool IsClientEnv();

		string GetDeviceId();

		float GetClientViewInitProgress();

		string GetTextData(string name, string path);

		void PostStageEnter(string stage_name);

		void OnStageUpdate(float dt_sec);

		void PreStageExit(string stage_name);

		IObjViewFactory GetObjViewFactory();

		void OnLogicEvent(int event_id, params object[] param_list);

		int PlayerPrefs_GetInt(string key, int def);

		string PlayerPrefs_GetString(string key, string def);

		void PlayerPrefs_SetInt(string key, int v);

		void PlayerPrefs_SetString(string key, string v);
	}

	public interface ILogicObjFactory
	{
		string GetStatistic();

		LogicObj CreateObject(string template, string cfg_id, int level, ulong specify_id = 0uL);

		void DestroyObject(LogicObj obj, bool delay = false);

		/// <summary>
		/// Overload that takes the object's ulong id, the same key that ILogicObjMgr.GetObj and
		/// RemoveObj use.
		/// </summary>
		void DestroyObject(ulong ObjId, bool delay = false);
	}

	public interface ILogicObjMgr
	{
		LogicObj GetObj(ulong Id);

		bool RemoveObj(ulong id);
	}

	public interface IObjView
	{
		bool IsVisible();

		void SetVisible(bool visible);

		void InitView(LogicObj logic_obj);

		void DeInitView();

		void Refresh();

		void SetPosition(Vector3 pos);

		void SetDirection(Vector3 dir);

		Transform GetTransform();

		GameObject GetGameObject();

		void OnLogicEvent(int event_id, params object[] args);
	}

	public interface IObjViewFactory
	{
		IObjView CreateObjView(LogicObj obj);

		int DestroyObjView(LogicObj obj);
	}

	public interface IPlatformClient
	{
		CyroZa.FSMMachine GetFSM();
	}
}
