namespace DirCleaner.pages {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using DirCleaner.handler;
    using DirCleaner.utils;
    using MessageBox = System.Windows.MessageBox;
    using Timer = System.Windows.Forms.Timer;
    
    
    /// <summary>
    /// ProVersionPage
    /// </summary>
    public class ProVersionPage : DirCleaner.pages.AbstractPage, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// _contentLoaded
        /// </summary>
        private bool _contentLoaded;
        private string no_trade_code;
        private string transiton_id;
        private int verifyCode = 0;
        private DirCleaner.utils.ViewAnimationUtil viewAnimationUtil;
        public callBack proCallBack;
        private System.Net.Http.HttpClient httpClient;

        internal System.Windows.Controls.TextBox keyCodeInput;
        
        /// <summary>
        /// checkKeyCode Name Field
        /// </summary>
        internal System.Windows.Controls.Button checkKeyCode;
        internal System.Windows.Controls.Button startPay;
        internal System.Windows.Controls.Button login;
        internal System.Windows.Controls.Border qrCodePanel;
        internal System.Windows.Controls.TextBlock wechatPay;
        internal System.Windows.Controls.Image qrCodeImage;
        internal System.Windows.Controls.Border bindPanel;
        internal System.Windows.Controls.TextBox phoneCodeInput;
        internal System.Windows.Controls.TextBox verifyCodeInput;
        internal System.Windows.Controls.Button verifyCodeButton;
        internal System.Windows.Controls.Button sendVerifyButton;
        internal System.Windows.Controls.Border loginPanel;
        internal System.Windows.Controls.TextBox loginPhoneCodeInput;
        internal System.Windows.Controls.TextBox loginVerifyCodeInput;
        internal System.Windows.Controls.Button loginVerifyCodeButton;
        internal System.Windows.Controls.Button loginSendVerifyButton;

        public interface callBack
        {
            void onCallBack(DirCleaner.handler.Message message);
        }
        private void payClick(object sender, System.Windows.RoutedEventArgs e) {
            showQrPanel();
            startPay.Visibility = Visibility.Hidden;
            wechatPay.Visibility = Visibility.Visible;
            setQRCodeImg(getPayCodeUrl());
            checkPay();
        }
        private bool checkResult()
        {
            if (no_trade_code == null)
            {
                return false;
            }
            try
            {
                HttpClient httpClient = new HttpClient();
                string url = "http://pay2.app-backend.example:9090/queryWechatTrade";
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "out_trade_no", no_trade_code },
                });
            
                var response = httpClient.PostAsync(url, content);
                if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Stream myResponseStream = response.Result.Content.ReadAsStreamAsync().Result;
                 
                    StreamReader reader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                    string retString = reader.ReadToEnd();
                    reader.Close();
                    myResponseStream.Close();
                    dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(retString);
                    transiton_id = obj["transaction_id"];
                    if (obj["trade_state"] == 200)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }
        private void checkPay()
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Tick += new System.EventHandler((s, a) =>
            {
                if (checkResult())
                {
                    showBindPanel();
                    timer.Stop();
                }
            });

            timer.Interval = 5000;
            timer.Start();
        }
        private void sendVerifyCode(string phoneNumber)
        {
            HttpClient httpClient = new HttpClient();
            string url = "http://data.app-backend.example:9090/sendVerifyNumberCode";
            var parms = new Dictionary<string, string>
            {
                { "phoneNumber", phoneNumber },
            };
            var content = new FormUrlEncodedContent(parms);
            var response = httpClient.PostAsync(url, content);
            if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                Stream myResponseStream = response.Result.Content.ReadAsStreamAsync().Result;
                StreamReader reader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                string retString = reader.ReadToEnd();
                reader.Close();
                myResponseStream.Close();
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(retString);
                if (obj["code"] == 200)
                {
                    verifyCode=obj["verify"];
                }
            }
        }
        private string getPayCodeUrl()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://pay2.app-backend.example:9090/getNativeWechatOrderInfo");
                request.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Stream myResponseStream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(myResponseStream, Encoding.GetEncoding("utf-8"));
                    string retString = reader.ReadToEnd();
                    reader.Close();
                    myResponseStream.Close();
                    dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(retString);
                    no_trade_code = obj["out_trade_no"];
                    return obj["code_url"];
                }
            }
            catch (System.Exception)
            {
            }
            return "";
        }
        public void setQRCodeImg(string code_url)
        {
            QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator();
            QRCoder.QRCode qrCode = new QRCoder.QRCode(qrGenerator.CreateQrCode(code_url, QRCoder.QRCodeGenerator.ECCLevel.Q));
            System.Drawing.Bitmap image = qrCode.GetGraphic(20);
            qrCodeImage.Source = ConvertBitmap(image);

        }
        public System.Windows.Media.Imaging.BitmapImage ConvertBitmap(System.Drawing.Bitmap bitmap)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();
            return bitmapImage;
        }
        public ProVersionPage() {
            this.InitializeComponent();
            initData();
        }

        void initData() 
        {
            viewAnimationUtil = new DirCleaner.utils.ViewAnimationUtil();
            httpClient = new HttpClient();
        }
        private void sendVerifyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            string pattern = @"^1[3-9]\d{9}$";
            if (System.Text.RegularExpressions.Regex.IsMatch(phoneCodeInput.Text, pattern))
            {
                sendVerifyButton.Visibility = Visibility.Hidden;
                verifyCodeButton.Visibility = Visibility.Visible;
                sendVerifyCode(phoneCodeInput.Text);
            }
            else
            {
                phoneCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
            }
        }
        private void verifyCodeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (verifyCodeInput.Text.Length==0)
            {
                return;
            }
            int enteredCode;
            if (int.TryParse(verifyCodeInput.Text, out enteredCode) && enteredCode == verifyCode)
            {
                //绑定手机号
                bindAccount();
            }
            else
            {
                verifyCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
            }
        }

        private bool bindAccount() {
            if(transiton_id == null)
            {
                return false;
            }
           
            try
            {
                HttpClient httpClient = new HttpClient();
                var url = "http://data.app-backend.example:9090/updateUserPC/" + transiton_id + "/" + phoneCodeInput.Text;
                var response = httpClient.GetAsync(url);
                if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    sendEmptyMessage(1);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private void loginSendVerifyClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (loginPhoneCodeInput.Text.Length == 0)
            {
                loginPhoneCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
                return;
            }
            var url = "http://data.app-backend.example:9090/checkUserPC?userID=" + loginPhoneCodeInput.Text;
            var response = httpClient.GetAsync(url);
            if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                string json = response.Result.Content.ReadAsStringAsync().Result;
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
                if (obj["code"] == 200 && (bool)obj["user"])
                {
                    loginSendVerifyButton.Visibility = Visibility.Hidden;
                    loginVerifyCodeButton.Visibility = Visibility.Visible;
                    //发送验证码
                    transiton_id = obj["trade_code"];
                    sendVerifyCode(loginPhoneCodeInput.Text);
                }
                else
                {
                    //打开扫码支付
                    payClick(null,null);
                    showQrPanel();
                }
            }
        }
        private void loginVerifyCodeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (loginVerifyCodeInput.Text.Length == 0)
            {
                loginVerifyCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
                return;
            }
            int enteredCode;
            if (int.TryParse(loginVerifyCodeInput.Text, out enteredCode) && enteredCode == verifyCode)
            {
                sendEmptyMessage(1);
            }
            else {
                loginVerifyCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
            }
        }
        private void keyCodeInputListener(object sender, System.Windows.Controls.TextChangedEventArgs textChangedEventArgs) {
            var inputTextbox = ((Control)sender).Template.FindName("input", keyCodeInput) as TextBox;
            if (inputTextbox.Text.Length == 0)
            {
                var startPayY=((System.Windows.Media.TranslateTransform)((System.Windows.Controls.Button)startPay).RenderTransform).Y;
                var check_key_code_width=((System.Windows.Media.TranslateTransform)((System.Windows.Controls.Button)checkKeyCode).RenderTransform).X;
                viewAnimationUtil.moveXAnimation((System.Windows.Controls.Button)checkKeyCode, (int)check_key_code_width, 100);
                viewAnimationUtil.moveAnimation((System.Windows.Controls.Button)startPay, (int)startPayY);
                viewAnimationUtil.alpha((System.Windows.Controls.Button)checkKeyCode, 1.0f, 0.0f);
             
            }
            else
            {
                if (((System.Windows.Controls.Button)checkKeyCode).Opacity > 0)
                {
                    return;
                }
                var check_key_code_width = ((System.Windows.Media.TranslateTransform)((System.Windows.Controls.Button)checkKeyCode).RenderTransform).X;
                var startPayY = ((System.Windows.Media.TranslateTransform)((System.Windows.Controls.Button)startPay).RenderTransform).Y;
                viewAnimationUtil.moveXAnimation((System.Windows.Controls.Button)checkKeyCode, (int)check_key_code_width, 0);
                viewAnimationUtil.moveAnimation((System.Windows.Controls.Button)startPay, (int)startPayY, 200);
                viewAnimationUtil.alpha((System.Windows.Controls.Button)checkKeyCode, 0.0f, 1.0f);
            }
        }

        private void checkKeyClick(object sender, System.Windows.RoutedEventArgs e) {
            if (keyCodeInput.Text.Length == 0)
            {
                return;
            }
            var url = "http://data.app-backend.example:9090/queryTradeCodePC/"+keyCodeInput.Text;
            var response = httpClient.GetAsync(url);
            if (response.Result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var resultString= response.Result.Content.ReadAsStringAsync().Result;
                Console.WriteLine(resultString);
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(resultString);
                if (obj["code"] == 200)
                {
                    checkKeyCode.Visibility= Visibility.Hidden;
                    if (obj["user"]["use_count"] > 0)
                    {
                        transiton_id = obj["user"]["trade_code"];
                        showBindPanel();
                        return;
                    }
                    showLoginPanel();
                }
                else {
                    keyCodeInput.BorderBrush = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#EF5350");
                }
            }
        }

        private void loginClick(object sender, System.Windows.RoutedEventArgs e)
        {
            showLoginPanel();
        }
        private void showLoginPanel()
        {
            loginPanel.Visibility = Visibility.Visible;
            bindPanel.Visibility = Visibility.Hidden;
            qrCodePanel.Visibility = Visibility.Hidden;
        }
        private void showBindPanel()
        {
            loginPanel.Visibility = Visibility.Hidden;
            bindPanel.Visibility = Visibility.Visible;
            qrCodePanel.Visibility = Visibility.Hidden;
        }
        private void showQrPanel()
        {
            loginPanel.Visibility = Visibility.Hidden;
            bindPanel.Visibility = Visibility.Hidden;
            qrCodePanel.Visibility = Visibility.Visible;
        }
        public override void handleMessage(Message message)
        {
            if (message.what == 1)
            {
                if (proCallBack != null) {
                    Message retMessage = new Message();
                    retMessage.what = 0;

                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("trade_code", transiton_id);
                    retMessage.data = data;
                    proCallBack.onCallBack(retMessage);
                }
            }
        }
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/DirCleaner;component/pages/proversionpage.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\pages\ProVersionPage.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.keyCodeInput = ((System.Windows.Controls.TextBox)(target));
            
            #line 38 "..\..\..\pages\ProVersionPage.xaml"
            this.keyCodeInput.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.keyCodeInputListener);
            
            #line default
            #line hidden
            return;
            case 2:
            this.checkKeyCode = ((System.Windows.Controls.Button)(target));
            
            #line 39 "..\..\..\pages\ProVersionPage.xaml"
            this.checkKeyCode.Click += new System.Windows.RoutedEventHandler(this.checkKeyClick);
            
            #line default
            #line hidden
            return;
            case 3:
            this.startPay = ((System.Windows.Controls.Button)(target));
            
            #line 40 "..\..\..\pages\ProVersionPage.xaml"
            this.startPay.Click += new System.Windows.RoutedEventHandler(this.payClick);
            
            #line default
            #line hidden
            return;
            case 4:
            this.login = ((System.Windows.Controls.Button)(target));
            
            #line 41 "..\..\..\pages\ProVersionPage.xaml"
            this.login.Click += new System.Windows.RoutedEventHandler(this.loginClick);
            
            #line default
            #line hidden
            return;
            case 5:
            this.qrCodePanel = ((System.Windows.Controls.Border)(target));
            return;
            case 6:
            this.wechatPay = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.qrCodeImage = ((System.Windows.Controls.Image)(target));
            return;
            case 8:
            this.bindPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 9:
            this.phoneCodeInput = ((System.Windows.Controls.TextBox)(target));
            return;
            case 10:
            this.verifyCodeInput = ((System.Windows.Controls.TextBox)(target));
            return;
            case 11:
            this.verifyCodeButton = ((System.Windows.Controls.Button)(target));
            
            #line 59 "..\..\..\pages\ProVersionPage.xaml"
            this.verifyCodeButton.Click += new System.Windows.RoutedEventHandler(this.verifyCodeClick);
            
            #line default
            #line hidden
            return;
            case 12:
            this.sendVerifyButton = ((System.Windows.Controls.Button)(target));
            
            #line 60 "..\..\..\pages\ProVersionPage.xaml"
            this.sendVerifyButton.Click += new System.Windows.RoutedEventHandler(this.sendVerifyClick);
            
            #line default
            #line hidden
            return;
            case 13:
            this.loginPanel = ((System.Windows.Controls.Border)(target));
            return;
            case 14:
            this.loginPhoneCodeInput = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.loginVerifyCodeInput = ((System.Windows.Controls.TextBox)(target));
            return;
            case 16:
            this.loginVerifyCodeButton = ((System.Windows.Controls.Button)(target));
            
            #line 71 "..\..\..\pages\ProVersionPage.xaml"
            this.loginVerifyCodeButton.Click += new System.Windows.RoutedEventHandler(this.loginVerifyCodeClick);
            
            #line default
            #line hidden
            return;
            case 17:
            this.loginSendVerifyButton = ((System.Windows.Controls.Button)(target));
            
            #line 72 "..\..\..\pages\ProVersionPage.xaml"
            this.loginSendVerifyButton.Click += new System.Windows.RoutedEventHandler(this.loginSendVerifyClick);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
    }
}
