// STAND-IN: the part of Microsoft Internet Controls (SHDocVw) that ReportPreviewPage calls to zoom
// the report preview. There is no COM here, so the interop assembly is declared by hand: the
// IWebBrowser2 COM interface with its vtable in order up to ExecWB (the methods before it are
// only placeholders that keep their slots and are never called), and the two enums. See README.
using System;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DONTPROMPTUSER = 2
    }

    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IWebBrowser2
    {
        // IWebBrowser, IWebBrowserApp and IWebBrowser2 slots before ExecWB.
        void GoBack();
        void GoForward();
        void GoHome();
        void GoSearch();
        void Navigate();
        void Refresh();
        void Refresh2();
        void Stop();
        void get_Application();
        void get_Parent();
        void get_Container();
        void get_Document();
        void get_TopLevelContainer();
        void get_Type();
        void get_Left();
        void put_Left();
        void get_Top();
        void put_Top();
        void get_Width();
        void put_Width();
        void get_Height();
        void put_Height();
        void get_LocationName();
        void get_LocationURL();
        void get_Busy();
        void Quit();
        void ClientToWindow();
        void PutProperty();
        void GetProperty();
        void get_Name();
        void get_HWND();
        void get_FullName();
        void get_Path();
        void get_Visible();
        void put_Visible();
        void get_StatusBar();
        void put_StatusBar();
        void get_StatusText();
        void put_StatusText();
        void get_ToolBar();
        void put_ToolBar();
        void get_MenuBar();
        void put_MenuBar();
        void get_FullScreen();
        void put_FullScreen();
        void Navigate2();
        void QueryStatusWB();

        void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, IntPtr pvaOut);
    }
}
