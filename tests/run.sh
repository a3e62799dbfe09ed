# 按主程序的方式调用 Worker，查退出码、stdout、PDF 与日志
set -u
cd "$(dirname "$0")/.."
dotnet build -v q src/frameworks/v4.9dotNET/Worker || exit 1
T=$(mktemp -d) P=0 F=0
export XDG_DATA_HOME=$T
check() {
    out=$(dotnet src/frameworks/v4.9dotNET/Worker/bin/Debug/net10.0/Worker.dll --in $T/$1 --out $T/a.pdf --engine minipdf)
    r=$?$out
    if [ "$r" = "$2" ] && grep -qz "$3" ${4:-$T/BatchPrintCN/logs/*}; then P=$((P+1)); else F=$((F+1)); echo "FAIL $1: $r"; fi
}
check none.docx 2 参数不足
mkdir -p $T/d/word && echo '<p><t>你好</t></p>' > $T/d/word/document.xml
(cd $T/d && zip -qr ../a.docx .)
check a.docx 0ENGINE=minipdf '^%PDF.*<4F60597D>' $T/a.pdf
echo x > $T/b.docx && cp $T/b.docx $T/b.doc
check b.docx 1ENGINE=minipdf MiniPdf.转换失败
check b.doc 1ENGINE=none 回退.*未找到
echo "$P passed, $F failed"
[ $F = 0 ]
