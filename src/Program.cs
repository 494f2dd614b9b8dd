using System;
using System.Threading.Tasks;
using System.Threading;
namespace autoRevert
{
    class Program
    {
        /// <summary>
        /// The _connect wait
        /// </summary>
        private static AutoResetEvent _ConnectWait = new AutoResetEvent(false);
        /// <summary>
        /// The _send wait
        /// </summary>
        private static AutoResetEvent _SendWait = new AutoResetEvent(false);
        /// <summary>
        /// The _read wait
        /// </summary>
        private static AutoResetEvent _ReadWait = new AutoResetEvent(false);

        /// <summary>
        /// The connected
        /// </summary>
        private static bool connected = false;


        private static object lockObj = new object();
        private static bool GetConnect()
        {
            lock(lockObj)
            {
                return connected;

            }
        }
        /// <summary>
        /// Defines the entry point of the application.
        /// </summary>
        /// <param name="args">The arguments.</param>
        static void Main(string[] args)
        {
            Console.WriteLine("开始测试");
            Task.Factory.StartNew(Connect);
            Task.Factory.StartNew(SendData);
            Task.Factory.StartNew(readData);
            ShowMenu();

            while (true)
            {

                ConsoleKeyInfo key = Console.ReadKey();
                if (key.Key == ConsoleKey.C)
                {
                    //释放连接信号
                    _ConnectWait.Set();
                }
                else if (key.Key == ConsoleKey.I)
                {
                    Console.WriteLine($"发生了异常的中断");
                    connected = false;
                    _ConnectWait.Set();
                }
                else if (key.Key == ConsoleKey.E)
                {
                    break;
                }
                else if (key.Key == ConsoleKey.S)
                {
                    Console.WriteLine("发送一帧数据： ");
                    _SendWait.Set();
                }
                else
                {
                    Thread.Sleep(5000);

                }
            }
            Console.ReadKey();
        }


        /// <summary>
        /// Shows the menu.
        /// </summary>
        private static void ShowMenu()
        {
            Console.WriteLine("C：连接");
            Console.WriteLine("I：中断连接");
            Console.WriteLine("E:退出");
            Console.WriteLine("S:发送数据");
        }

        /// <summary>
        /// Prints this instance.
        /// </summary>
        private static void print()
        {
            while (true)
            {

                _ConnectWait.WaitOne();
                Console.WriteLine("I'am working");
                Thread.Sleep(1000);
                Console.WriteLine("Have a breakefast!");
            }
        }
        /// <summary>
        /// Controlers this instance.
        /// </summary>
        private static void Controler()
        {
            Console.WriteLine("I'am controler!");

            while (true)
            {
                Console.WriteLine("Get up To work!");
                _ConnectWait.Set();
                Thread.Sleep(4000);
            }

        }
       /// <summary>
       /// Connects this instance.
       /// </summary>
        private static void Connect()
        {

            while (true)
            {
                if(!GetConnect())
                {
                    
                    Console.WriteLine($"连接");
                   
                    Console.WriteLine("开始进行发送命令");
                    lock (lockObj)
                    {
                        connected = true;
                    }
                    _SendWait.Set();
                    //等待连接释放
                    _ConnectWait.WaitOne();
                }


                Thread.Sleep(2000);
            }
        }
        /// <summary>
        /// Sends the data.
        /// </summary>
        private static void SendData()
        {
            while(true)
            {
                if(GetConnect())
                {
                   
                    Console.WriteLine($"发送数据");

                    Console.WriteLine("开始接受数据");
                    _ReadWait.Set();

                    //inticate send is ok
                    _SendWait.WaitOne();
                    Thread.Sleep(2000);
                }
                else
                {
                    Console.WriteLine($"----------发送等待重新连接");
                    _ConnectWait.Set();
                    //send wiat
                    _SendWait.WaitOne();//wait resend
                }
                Thread.Sleep(2000);
            }
        }
        /// <summary>
        /// Reads the data.
        /// </summary>
        private static void readData()
        {
            while(true)
            {
                if (GetConnect())
                {
             

                    Console.WriteLine($"接收数据");
                  
                    Console.WriteLine("停止接收");
                    _ReadWait.WaitOne();
                    Thread.Sleep(2000);
                }
                else
                {
                    Console.WriteLine($"************接受等待重新连接");
                    _ConnectWait.Set();
                    //read wait
                    _SendWait.WaitOne();
                    _ReadWait.WaitOne();
                }

                Thread.Sleep(2000);
            }
        }
    }
}
