/*
 * A UIBase panel whose lifecycle overrides, pointer methods and grid helpers all have empty
 * bodies, so showing, hiding or pointing at it does nothing within this class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using JALNEDOR;
using CyroZa;
using ElnoNia;
using GarteVik;
using PWClientLogic;
using VectorI2 = UnityEngine.Vector2Int;

namespace View
{
    public class UICatchCat : UIBase
    {
        public UICatchCat()
        {

        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void InitUICatchCat()
        {
        }

        public override void OnInitUI()
        {

        }

        public override void OnShow(params object[] args)
        {
        }

        public override void OnHide()
        {

        }

        public override void OnClose()
        {

        }

        /// <summary>
        /// The class header lists no EventSystems handler interfaces, so these pointer methods run
        /// only when something calls them directly.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {

        }

        public void PrintGridInfo(VectorI2 g)
        {
        }

        private void TestAddObstacle(VectorI2 g)
        {
        }
    }
}
